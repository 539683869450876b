namespace Client.Windows.ITGlue
{
    /// <summary>
    /// The Client.Windows.ITGlue namespace: UIService imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

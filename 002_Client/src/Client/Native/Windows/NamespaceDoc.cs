namespace Client.Native.Windows
{
    /// <summary>
    /// The Client.Native.Windows namespace: UIService imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

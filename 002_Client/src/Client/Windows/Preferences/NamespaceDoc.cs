namespace Client.Windows.Preferences
{
    /// <summary>
    /// The Client.Windows.Preferences namespace: RDMS2FAWindow imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

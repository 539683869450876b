namespace Client.Controls.TabControl
{
    /// <summary>
    /// The Client.Controls.TabControl namespace: EmbeddedVNCView and EmbeddedWebBrowserView import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

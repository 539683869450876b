namespace Daldevel.RemoteDesktopManager.Webview
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Webview namespace: ShowPrivateKeyWindow imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

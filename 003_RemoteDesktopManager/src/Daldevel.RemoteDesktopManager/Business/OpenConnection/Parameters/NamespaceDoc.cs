namespace Daldevel.RemoteDesktopManager.Business.OpenConnection.Parameters
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Business.OpenConnection.Parameters namespace: EmbeddedWebBrowserView imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.Shared.OpenConnection.Parameters
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Shared.OpenConnection.Parameters namespace: EmbeddedWebBrowserView imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.Data.Security
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Data.Security namespace: SolroTiarkDashboardConnectionSettingsView imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

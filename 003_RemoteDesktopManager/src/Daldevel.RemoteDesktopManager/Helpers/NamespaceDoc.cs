namespace Daldevel.RemoteDesktopManager.Helpers
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Helpers namespace: SolroTiarkDashboardConnectionSettingsView imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.Business.SecurityRoles
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Business.SecurityRoles namespace: RootDashboardOverviewManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

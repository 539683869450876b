namespace Daldevel.RemoteDesktopManager.Business.Actions
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Business.Actions namespace: RootDashboardOverviewManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

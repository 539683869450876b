namespace Daldevel.RemoteDesktopManager.Managers.DataSourcesManager
{
    /// <summary>
    /// The data source managers namespace: HubHandbookSubDataSource imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

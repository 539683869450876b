namespace Daldevel.RemoteDesktopManager.Managers.Helpers.Hub
{
    /// <summary>
    /// The Hub manager helpers namespace: DataSourceService.Hub imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

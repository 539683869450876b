namespace Daldevel.RemoteDesktopManager.Utils.Hub
{
    /// <summary>
    /// The Hub utilities namespace: DataSourceService.Hub imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

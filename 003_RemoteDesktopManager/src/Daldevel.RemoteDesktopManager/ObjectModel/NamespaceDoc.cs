namespace Daldevel.RemoteDesktopManager.ObjectModel
{
    /// <summary>
    /// The object model namespace: DaldevelHubDataSourceManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

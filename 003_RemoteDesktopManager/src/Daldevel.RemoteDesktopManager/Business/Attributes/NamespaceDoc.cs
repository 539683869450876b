namespace Daldevel.RemoteDesktopManager.Business.Attributes
{
    /// <summary>
    /// The business attributes namespace: DaldevelHubDataSourceManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

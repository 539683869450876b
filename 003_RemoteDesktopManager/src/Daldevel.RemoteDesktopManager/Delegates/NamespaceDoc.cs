namespace Daldevel.RemoteDesktopManager.Delegates
{
    /// <summary>
    /// The delegates namespace: HubPrivateConnectionDataSource imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

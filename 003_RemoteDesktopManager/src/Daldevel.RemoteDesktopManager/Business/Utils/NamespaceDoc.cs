namespace Daldevel.RemoteDesktopManager.Business.Utils
{
    /// <summary>
    /// The business utilities namespace: HubPrivateSecuritySubDataSource imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.Data.SQLServer
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Data.SQLServer namespace: ActionManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

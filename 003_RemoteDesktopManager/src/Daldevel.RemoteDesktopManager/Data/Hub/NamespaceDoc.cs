namespace Daldevel.RemoteDesktopManager.Data.Hub
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Data.Hub namespace: ActionManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.Managers.Plugins
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Managers.Plugins namespace: ActionManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

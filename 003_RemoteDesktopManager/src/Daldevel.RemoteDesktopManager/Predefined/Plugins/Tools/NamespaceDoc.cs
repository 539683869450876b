namespace Daldevel.RemoteDesktopManager.Predefined.Plugins.Tools
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Predefined.Plugins.Tools namespace: ActionManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

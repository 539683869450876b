namespace Daldevel.RemoteDesktopManager.Predefined.ConnectionType
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Predefined.ConnectionType namespace: ActionManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

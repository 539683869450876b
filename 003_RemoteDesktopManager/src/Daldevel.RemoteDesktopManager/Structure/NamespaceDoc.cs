namespace Daldevel.RemoteDesktopManager.Structure
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Structure namespace: ActionManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

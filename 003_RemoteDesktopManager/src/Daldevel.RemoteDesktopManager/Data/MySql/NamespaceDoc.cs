namespace Daldevel.RemoteDesktopManager.Data.MySql
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Data.MySql namespace: ActionManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.Data.Cloud
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Data.Cloud namespace: ActionManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

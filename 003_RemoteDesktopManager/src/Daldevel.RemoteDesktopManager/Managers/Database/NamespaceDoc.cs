namespace Daldevel.RemoteDesktopManager.Managers.Database
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Managers.Database namespace: UIService (through an alias) imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

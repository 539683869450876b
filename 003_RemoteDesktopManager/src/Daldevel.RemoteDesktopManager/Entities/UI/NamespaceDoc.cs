namespace Daldevel.RemoteDesktopManager.Entities.UI
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Entities.UI namespace: UIService imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

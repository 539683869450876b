namespace Daldevel.RemoteDesktopManager.Business.Entities.DisplayedProps
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Business.Entities.DisplayedProps namespace: UIService imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

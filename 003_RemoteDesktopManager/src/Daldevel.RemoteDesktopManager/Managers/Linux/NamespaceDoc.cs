namespace Daldevel.RemoteDesktopManager.Managers.Linux
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Managers.Linux namespace: the VPN settings views import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

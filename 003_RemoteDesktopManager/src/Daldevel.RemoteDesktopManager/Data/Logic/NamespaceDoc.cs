namespace Daldevel.RemoteDesktopManager.Data.Logic
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Data.Logic namespace: DuoAuthenticationWindow imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.Runtime
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Runtime namespace: ShowPrivateKeyWindow imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

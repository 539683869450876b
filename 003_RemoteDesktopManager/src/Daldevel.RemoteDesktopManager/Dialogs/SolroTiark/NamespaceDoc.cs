namespace Daldevel.RemoteDesktopManager.Dialogs.SolroTiark
{
    /// <summary>
    /// The Solro Tiark dialogs namespace: SolroTiarkDashboardManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

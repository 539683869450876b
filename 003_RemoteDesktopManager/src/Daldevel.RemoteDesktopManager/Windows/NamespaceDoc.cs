namespace Daldevel.RemoteDesktopManager.Windows
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Windows namespace: AddKeywordWindow, SelectExportModeWindow, SelectImportFileWindow and ShowPrivateKeyWindow import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.Interfaces.ImportExport
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.Interfaces.ImportExport namespace: FavoritesDataSourceSettingsView import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

namespace Daldevel.RemoteDesktopManager.View
{
    /// <summary>
    /// The Daldevel.RemoteDesktopManager.View namespace: FavoritesDataSourceSettingsView import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

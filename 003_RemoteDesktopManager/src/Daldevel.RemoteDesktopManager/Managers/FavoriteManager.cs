using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class FavoriteManager
    {
        #region Properties
        public static string[] Folders => FavoriteService.Folders;

        public static bool IsCurrent => FavoriteService.IsCurrent;

        public static bool AllowLocalFavorites => FavoriteService.AllowLocalFavorites;
        #endregion

        #region Methods
        public static void AddToFavorite(Connection connection, string folder) => FavoriteService.AddToFavorite(connection, folder);

        public static bool FolderExists(string folder) => FavoriteService.FolderExists(folder);

        public static Connection[] GetFavorites(FavoriteView view) => FavoriteService.GetFavorites(view);

        public static void RemoveFromFavorite(Connection connection) => FavoriteService.RemoveFromFavorite(connection);

        public static bool IsLocalFavorite(Connection connection) => FavoriteService.IsLocalFavorite(connection);
        #endregion
    }
}

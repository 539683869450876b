using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The user's favorite entries, each in a favorite folder (the empty name is the top folder).
    /// </summary>
    public static class FavoriteService
    {
        #region Fields
        private static readonly Dictionary<Guid, string> favorites = new Dictionary<Guid, string>();
        #endregion

        #region Properties
        public static string[] Folders
        {
            get
            {
                lock (favorites)
                {
                    return new[] { string.Empty }.Concat(favorites.Values.Where(f => !string.IsNullOrEmpty(f))).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
                }
            }
        }

        /// <summary>
        /// Whether the main window shows the favorites.
        /// </summary>
        public static bool IsCurrent { get; set; }

        /// <summary>
        /// Whether entries can be kept as favorites on this computer: a data source is open.
        /// </summary>
        public static bool AllowLocalFavorites => DataSourceService.DataSource != null;
        #endregion

        #region Methods
        public static void AddToFavorite(Connection connection, string folder)
        {
            if (connection == null)
            {
                return;
            }

            lock (favorites)
            {
                favorites[connection.ID] = folder ?? string.Empty;
            }
        }

        public static bool FolderExists(string folder)
        {
            string name = (folder ?? string.Empty).Trim('\\');
            return Folders.Any(f => string.Equals(f.Trim('\\'), name, StringComparison.OrdinalIgnoreCase));
        }

        public static Connection[] GetFavorites(FavoriteView view)
        {
            var engine = EngineCurrencyManager.DataSourceEngine;
            if (engine == null)
            {
                return new Connection[0];
            }

            lock (favorites)
            {
                return engine.Connections.Where(c => favorites.ContainsKey(c.ID)).ToArray();
            }
        }

        public static bool IsFavorite(Connection connection)
        {
            lock (favorites)
            {
                return connection != null && favorites.ContainsKey(connection.ID);
            }
        }

        public static bool IsLocalFavorite(Connection connection)
        {
            return IsFavorite(connection);
        }

        public static void RemoveFromFavorite(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            lock (favorites)
            {
                favorites.Remove(connection.ID);
            }
        }
        #endregion
    }
}

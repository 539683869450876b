using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The root entry of the current data source (its top folder) and whether entries may be added there.
    /// </summary>
    public static class RootConnectionService
    {
        #region Fields
        private static Connection rootConnection;
        #endregion

        #region Properties
        /// <summary>
        /// Entries may be added in the top folder when the user may add entries and the data source doesn't keep them in folders only.
        /// </summary>
        /// <summary>
        /// Whether the user may edit the data source's root entry: an administrator of a data source that is not read-only.
        /// </summary>
        public static bool CanEditRoot => SecurityService.IsAdministrator && !(DataSourceService.DataSource?.IsReadOnly ?? true);

        /// <summary>
        /// Whether the data source's settings allow shortcuts to folders.
        /// </summary>
        public static bool IsShortcutAllowed => ConnectionService.DataSourceSettings.AllowShortcuts;

        public static bool CanAddInRoot => SecurityService.AllowAdd && !(DataSourceService.DataSource?.IsReadOnly ?? true);

        /// <summary>
        /// Whether a data source is open, so that it has a root entry.
        /// </summary>
        public static bool HasRootConnection => DataSourceService.DataSource != null;

        /// <summary>
        /// The root entry of the open data source's engine (the one Vault Settings edits and the data source keeps); a
        /// root of the repository where the engine has none.
        /// </summary>
        public static Connection RootConnection
        {
            get
            {
                var engineRoot = EngineCurrencyManager.DataSourceEngine?.RootConnection;
                if (engineRoot != null)
                {
                    return engineRoot;
                }

                var repositoryID = DataSourceService.DataSource?.RepositoryID;
                if (rootConnection == null || rootConnection.RepositoryID != repositoryID)
                {
                    rootConnection = Connection.CreateRoot(Guid.TryParse(repositoryID, out Guid id) ? id : (Guid?)null);
                }

                return rootConnection;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The read-only root of the "no repository": the user sees no vault, so nothing may be added.
        /// </summary>
        public static Connection CreateNoneRootConnection()
        {
            var root = Connection.CreateRoot(RepositoryService.NoneRepositoryID);
            root.IsReadOnly = true;
            return root;
        }
        #endregion
    }
}

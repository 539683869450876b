using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The actions that the core asks of the program on an entry.
    /// </summary>
    public static class ActionService
    {
        #region Events
        public static event System.Action<Connection> ReconnectRequested;
        #endregion

        #region Methods
        /// <summary>
        /// Makes the entries sub-entries of newParent, each with the parent's credentials and VPN when asked; the parent, or null when there is none.
        /// </summary>
        public static Connection ParentConnections(Connection newParent, Connection[] connections, bool useParentCredentials, bool useInheritedVPN)
        {
            if (newParent == null || connections == null)
            {
                return null;
            }

            foreach (var connection in connections)
            {
                if (connection.ID == newParent.ID)
                {
                    continue;
                }

                var child = connection.Clone(true, true);
                if (useParentCredentials)
                {
                    child.ClearCredential();
                    child.CredentialConnectionID = newParent.ID.ToString();
                    child.CredentialConnectionGroup = string.Empty;
                }

                if (useInheritedVPN)
                {
                    child.VPN = newParent.VPN.Clone();
                }

                newParent.AddChild(child);
            }

            return newParent;
        }

        /// <summary>
        /// Takes the sub-entries out of their parents, into the parents' group; the entries changed: the parents and the sub-entries.
        /// </summary>
        public static Connection[] UnParentSubConnections(Connection[] connections)
        {
            if (connections == null)
            {
                return null;
            }

            var changed = new System.Collections.Generic.List<Connection>();
            foreach (var connection in connections)
            {
                var parent = connection.Parent;
                if (parent == null)
                {
                    continue;
                }

                parent.Children.Remove(connection);
                connection.Parent = null;
                connection.Group = parent.Group;

                if (!changed.Contains(parent))
                {
                    changed.Add(parent);
                }

                changed.Add(connection);
            }

            return changed.ToArray();
        }

        public static void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goOnline = true, bool changingRepository = false, ConnectionEngine engine = null, RefreshConnectionsMode mode = RefreshConnectionsMode.Default)
        {
            engine = engine ?? EngineCurrencyManager.DataSourceEngine;
            if (engine?.DataSource == null)
            {
                return;
            }

            if (resetCache)
            {
                engine.DataSource.ResetConnectionCache();
            }

            if (goOnline && engine.DataSource.IsOffline)
            {
                OfflineManager.GoOnline(engine.DataSource);
            }

            ConnectionManager.RefreshConnections(engine);
            (UIService.FrmMain as IConnectionSource)?.RefreshView(!changingRepository);
        }

        /// <summary>
        /// Lets the user edit his "My Personal Credentials".
        /// </summary>
        public static void EditMyPersonalCredentials()
        {
            TemplateService.EditMyPersonalCredentials();
        }

        public static void OpenConnection(Connection connection)
        {
            UIService.ExecuteEntry(connection, OpenConnectionMode.Default);
        }

        /// <summary>
        /// Closes the entry's open session and opens it again: the client does it when it listens; otherwise the entry is opened.
        /// </summary>
        public static void Reconnect(Connection connection)
        {
            var handler = ReconnectRequested;
            if (handler != null)
            {
                handler(connection);
                return;
            }

            OpenConnection(connection);
        }
        #endregion

        public static void DiagnoseOfflineCache(Business.DataSources.BaseConnectionDataSource dataSource)
        {
            OfflineManager.DiagnoseOfflineCache(dataSource);
        }
    }
}

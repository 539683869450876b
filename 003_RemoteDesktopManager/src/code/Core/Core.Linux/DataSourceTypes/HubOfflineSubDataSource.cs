/*
 * Handles offline mode for a hub-backed data source and for the private data source held by
 * PrivateConnectionManager. Going offline opens offline sessions for both. Any failure goes
 * through OfflineNotAvailable, which disconnects, locks both offline stores and throws, so callers
 * get an exception rather than a false result. Going online unlocks both stores and disconnects.
 * PrepareConnections first makes sure a hub key exists, then decrypts the sensitive fields and
 * passwords of the given list and of the private source's engine connections, using keys obtained
 * for each connection.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubOfflineSubDataSource : OfflineSubDataSource
    {
        public override bool ClearOfflineOnLoad => false;

        public override void GoOffline()
        {
            var hub = this.Parent as HubConnectionDataSource;
            if (hub == null)
            {
                OfflineNotAvailable();
                return;
            }

            // The parent hub is connected offline first, with true. If that fails,
            // OfflineNotAvailable throws, so the private source below is only tried after the
            // parent succeeds.
            if (!DaldevelHubDataSourceManager.ConnectOffline(hub, true))
            {
                OfflineNotAvailable();
            }

            // The private source is cast to the hub private type. Its offline connection uses the
            // overload without the flag that the parent call passes.
            if (!DaldevelHubDataSourceManager.ConnectOffline(PrivateConnectionManager.PrivateDataSource as HubPrivateConnectionDataSource))
            {
                OfflineNotAvailable();
            }
        }

        public override void GoOnline()
        {
            IsLocked = false;
            PrivateConnectionManager.PrivateDataSource.Offline.IsLocked = false;

            DaldevelHubDataSourceManager.Disconnect(Parent.ID);
        }

        public override void PrepareConnections(List<Connection> connections)
        {
            if (!DaldevelHubDataSourceManager.HasHubKey(Parent.ID))
            {
                // Without a hub key for the parent, an offline session is opened with false. If
                // that fails, the list is emptied so no still-encrypted entries come back.
                if (!DaldevelHubDataSourceManager.ConnectOffline(Parent as HubConnectionDataSource, false))
                {
                    connections.Clear();
                    return;
                }
            }

            var sourceId = Parent.ID;
            foreach (var connection in connections)
            {
                // Each connection is tagged with the repository of ConnectionManager.DataSource.
                // Its hub keys are then decrypted, which is what the null checks below test; a
                // null key skips that decryption step.
                connection.RepositoryID = ConnectionManager.DataSource.RepositoryID;
                DaldevelHubDataSourceManager.DecryptHubConnectionKeys(sourceId, connection);

                if (connection.Hub.SensitiveKey != null)
                {
                    connection.DecryptSensitives(connection.Hub.SensitiveKey);
                }

                if (connection.Hub.PasswordKey != null)
                {
                    connection.DecryptPasswords(connection.Hub.PasswordKey);
                }
            }

            var privateSource = PrivateConnectionManager.PrivateDataSource;
            var id = privateSource.ID;

            // The private source's engine connections get the same treatment, but with the private
            // source's own ID and repository.
            foreach (var connection in privateSource.Engine.Connections)
            {
                connection.RepositoryID = privateSource.RepositoryID;

                DaldevelHubDataSourceManager.DecryptHubConnectionKeys(id, connection);

                if (connection.Hub.SensitiveKey != null)
                {
                    connection.DecryptSensitives(connection.Hub.SensitiveKey);
                }

                if (connection.Hub.PasswordKey != null)
                {
                    connection.DecryptPasswords(connection.Hub.PasswordKey);
                }
            }
        }

        void OfflineNotAvailable()
        {
            // Disconnecting and locking both stores come before the throw, so the locked state is
            // in place when the exception leaves.
            DaldevelHubDataSourceManager.Disconnect(Parent.ID);
            IsLocked = true;
            PrivateConnectionManager.PrivateDataSource.Offline.IsLocked = true;

            throw new DisconnectConnectionException(MsgResources.OfflineNotAvailable, Parent, false);
        }
    }
}

/*
 * Handles offline mode for a personal hub data source. Going offline opens an offline session
 * through DaldevelHubPersonalDataSourceManager. If that fails, it disconnects, locks and throws a
 * DisconnectConnectionException. Going online unlocks and disconnects, and PrepareConnections
 * decrypts entries with the source's data key.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalOfflineSubDataSource : OfflineSubDataSource
    {
        public override bool ClearOfflineOnLoad => false;

        public override void GoOffline()
        {
            var hub = this.Parent as HubPersonalConnectionDataSource;
            if (hub == null)
            {
                OfflineNotAvailable();
                return;
            }

            // OfflineNotAvailable throws, so nothing after a failed connection runs.
            if (!DaldevelHubPersonalDataSourceManager.ConnectOffline(hub))
            {
                OfflineNotAvailable();
            }
        }

        public override void GoOnline()
        {
            IsLocked = false;
            DaldevelHubPersonalDataSourceManager.Disconnect(Parent.ID);
        }

        public override void PrepareConnections(List<Connection> connections)
        {
            // Without a data key for the parent nothing can be decrypted, so the list is emptied
            // instead of being returned encrypted.
            if (!DaldevelHubPersonalDataSourceManager.HasDataKey(Parent.ID))
            {
                connections.Clear();
                return;
            }

            var sourceId = Parent.ID;
            foreach (var connection in connections)
            {
                // The same data key, fetched on each call by the parent's ID, decrypts both the
                // sensitive fields and the passwords of every connection.
                connection.DecryptSensitives(DaldevelHubPersonalDataSourceManager.GetDataKey(sourceId));
                connection.DecryptPasswords(DaldevelHubPersonalDataSourceManager.GetDataKey(sourceId));
            }
        }

        void OfflineNotAvailable()
        {
            DaldevelHubPersonalDataSourceManager.Disconnect(Parent.ID);
            IsLocked = true;

            throw new DisconnectConnectionException(MsgResources.OfflineNotAvailable, Parent, false);
        }
    }
}

/*
 * Serves connection activity logs, open-session tracking, entry version history and deleted-entry
 * recovery from the hub for the parent vault. While the parent is offline, most methods return
 * null, an empty array or zero without calling the hub. On a hub ApiException they pass the error
 * to the parent's IHubApiExceptionHandler and return that same fallback. Connection-scoped calls
 * first resolve the connection through the parent's engine to get its repository id, so the parent
 * must be a HubConnectionDataSource. Log queries fetch whole logs from the hub and narrow them
 * locally through PassesFilter.
 */
using System;
using System.Linq;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubLogSubDataSource : LogSubDataSource
    {
        #region constant

        public override bool IsCustomResurrectSupported => true;
        public override bool IsCustomRevertSupported => true;
        public override bool IsDeleteLogSupported => false;
        public override bool IsSupported => true;
        public override bool IsVersionHistoryDeleteSupported => false;
        public override bool IsVersionHistorySupported => true;
        public override bool IsFlagAsClosedAutomaticallySupported => true;
        public override bool IsFlagAsClosedPermissionSupported => true;
        public override bool IsGetOpenedConnectionsFromAllVaultsSupported => true;

        #endregion

        #region property

        /// <summary>
        /// This is null when the parent is another data source type; GetConnectionFromID and
        /// GetConnectionFromHistory dereference it and would then throw.
        /// </summary>
        protected HubConnectionDataSource DataSource => Parent as HubConnectionDataSource;

        #endregion

        #region methods

        /// <summary>
        /// Returns the sessions currently open on one connection; a connection unknown to the
        /// engine gives null with no hub call.
        /// </summary>
        public override ConnectionLogEntity[] GetOpenedConnectionInfo(Guid connectionID)
        {
            if (Parent.IsOffline) return null;

            var connection = GetConnectionFromID(connectionID);
            if (connection == null)
            {
                return null;
            }

            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(connection.RepositoryID);
            try
            {
                return DaldevelHubDataSourceManager.GetOpenedConnections(vaultId, repositoryId, connectionID);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override ConnectionLogEntity[] GetOpenedConnections()
        {
            if (Parent.IsOffline) return null;

            var vaultId = Parent.ID;
            // Scoped to the current data source's repository rather than to any connection's own
            // repository.
            var repositoryId = Guid.Parse(DataSourceManager.GetCurrentDataSource().RepositoryID);

            try
            {
                return DaldevelHubDataSourceManager.GetOpenedConnections(vaultId, repositoryId);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override ConnectionLogEntity[] GetOpenedConnectionsAllVaults()
        {
            if (Parent.IsOffline) return null;

            var vaultId = Parent.ID;

            try
            {
                // Passes only the vault id, with no repository, unlike the two scoped queries
                // above.
                return DaldevelHubDataSourceManager.GetOpenedConnections(vaultId);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override void LogConnectionClosed(LogConnectionClosedInfo log)
        {
            if (Parent.IsOffline) return;

            var vaultId = Parent.ID;

            try
            {
                DaldevelHubDataSourceManager.CloseConnection(vaultId, log);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        public override Connection GetConnectionFromHistory(Guid connectionID, int historyID, Guid historyUuid)
        {
            if (Parent.IsOffline) return null;

            var connection = GetConnectionFromID(connectionID);
            if (connection == null)
            {
                return null;
            }

            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(connection.RepositoryID);
            try
            {
                // The history entry's Data is decrypted with the parent and the connection id,
                // then deserialized into a Connection.
                var entry = DaldevelHubDataSourceManager.GetConnectionHistory(vaultId, repositoryId, connectionID, historyID);
                var oldConnection = (Connection)SerializationManager.LoadObjectFromString(DataSource.Engine.SecurityProvider.Decrypt(Parent, connectionID, entry.Data), typeof(Connection));
                // RepositoryID is overwritten with the history entry's value instead of keeping
                // the deserialized one.
                oldConnection.RepositoryID = entry.RepositoryID.ToString();

                return oldConnection;
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override ConnectionHistoryEntity[] GetHistory(Guid connectionID)
        {
            if (Parent.IsOffline) return null;

            var connection = GetConnectionFromID(connectionID);
            if (connection == null)
            {
                return null;
            }

            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(connection.RepositoryID);
            try
            {
                return DaldevelHubDataSourceManager.GetConnectionHistories(vaultId, repositoryId, connectionID);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return null;
            }
        }

        public override ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            // Unlike the other queries, this returns an empty array rather than null when offline
            // or on error, and it uses the parent's own repository id.
            if (Parent.IsOffline) return new ConnectionHistoryEntity[] { };

            var vaultId = Parent.ID;
            var repositoryId = Guid.Parse(Parent.RepositoryID);
            try
            {
                return DaldevelHubDataSourceManager.GetDeletedEntries(vaultId, repositoryId);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return new ConnectionHistoryEntity[] { };
            }
        }

        public override ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            if (Parent.IsOffline) return null;

            var vaultID = Parent.ID;
            // A connection id takes precedence over a repository id, so with both set only the
            // connection's logs are read; with neither set the result is empty.
            if (filter.ConnectionID.HasValue)
            {
                var connectionId = filter.ConnectionID.Value;
                // The connection's repository is found locally, and the filter's RepositoryID is
                // ignored in this branch.
                var connectionRepositoryId = Guid.Parse(GetConnectionFromID(connectionId).RepositoryID);
                try
                {
                    // The hub returns every log for the connection, and the message, user and date
                    // limits in the filter are applied here in memory.
                    return DaldevelHubDataSourceManager.GetConnectionLogs(vaultID, connectionRepositoryId, connectionId)
                        .ToList()
                        .Where(l => PassesFilter(l, filter))
                        .ToArray();
                }
                catch (ApiException e)
                {
                    HandleApiException(e);
                    return new ConnectionLogEntity[] { };
                }
            }
            else if (!string.IsNullOrEmpty(filter.RepositoryID))
            {
                var vaultRepositoryId = Guid.Parse(filter.RepositoryID);
                try
                {
                    return DaldevelHubDataSourceManager.GetVaultLogs(vaultID, vaultRepositoryId)
                        .ToList()
                        .Where(l => PassesFilter(l, filter))
                        .ToArray();
                }
                catch (ApiException e)
                {
                    HandleApiException(e);
                    return new ConnectionLogEntity[] { };
                }
            }
            else
            {
                // With no connection or repository scope there is no hub call and the result is
                // empty.
                return new ConnectionLogEntity[] { };
            }
        }

        /// <summary>
        /// Counts only the entries the hub reports as restored. An ApiException partway through
        /// returns 0, even if earlier entries were already restored.
        /// </summary>
        public override int ResurrectEntries(ConnectionHistoryEntity[] connectionsEntities)
        {
            if (Parent.IsOffline) return 0;

            var vaultId = Parent.ID;

            try
            {
                int restoredEntryCount = 0;
                foreach (var entity in connectionsEntities)
                {
                    // The nullable RepositoryID is cast directly, so an entity without one throws
                    // InvalidOperationException, which the ApiException catch does not handle.
                    var repositoryId = (Guid)entity.RepositoryID;
                    if(DaldevelHubDataSourceManager.RestoreDeletedEntry(vaultId, repositoryId, entity.ConnectionID))
                    {
                        restoredEntryCount++;
                    }
                }

                return restoredEntryCount;
            }
            catch (ApiException e)
            {
                HandleApiException(e);
                return 0;
            }
        }

        public override void RevertEntry(ConnectionHistoryEntity history)
        {
            if (Parent.IsOffline) return;

            var vaultId = Parent.ID;

            // An entry with no repository id is skipped silently, because RestoreEntry needs one.
            if (!history.RepositoryID.HasValue)
            {
                return;
            }

            // This call sits outside any try, so an ApiException reaches the caller instead of the
            // parent's handler.
            DaldevelHubDataSourceManager.RestoreEntry(vaultId, history.RepositoryID.Value, history.ConnectionID, history.ID);
        }

        protected override void InsertLog(LogConnectionOpenedInfo info)
        {
            if (Parent.IsOffline) return;

            // Quick connects and log calls without a connection are not recorded on the hub.
            if (info.Connection == null || info.Connection.IsQuickConnect)
            {
                return;
            }

            // Only the Opened message creates a hub session record and every other message is
            // dropped; closing goes through LogConnectionClosed.
            if (!info.ConnectionLogMessage.Equals(ConnectionLogMessage.Opened))
            {
                return;
            }

            var vaultId = Parent.ID;

            try
            {
                DaldevelHubDataSourceManager.OpenConnection(vaultId, info);
            }
            catch (ApiException e)
            {
                HandleApiException(e);
            }
        }

        #endregion

        #region private methods

        private Connection GetConnectionFromID(Guid connectionID)
        {
            return DataSource.Engine.FindConnection(connectionID, null);
        }

        private void HandleApiException(ApiException e)
        {
            if (Parent is IHubApiExceptionHandler handler)
            {
                handler.HandleApiException(e);
            }
        }

        /// <summary>
        /// A log passes only if it meets every filter field that is set. Message and user name are
        /// substring tests with string.Contains, which is case-sensitive. A date bound is checked
        /// only when both the filter and the log have that date, so a log missing the date always
        /// passes. For example, with StartDateUTC at 10:00, a log starting at 09:30 is dropped, one
        /// starting at 10:15 is kept, and one with no start date is kept.
        /// </summary>
        private bool PassesFilter(ConnectionLogEntity log, LogFilter filter)
        {
            if (!string.IsNullOrEmpty(filter.Message) && !log.Message.Contains(filter.Message))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(filter.UserName) && !log.Username.Contains(filter.UserName))
            {
                return false;
            }

            if (filter.StartDateUTC.HasValue && log.StartDateTimeUTC.HasValue && log.StartDateTimeUTC.Value < filter.StartDateUTC.Value)
            {
                return false;
            }

            if (filter.EndDateUTC.HasValue && log.EndDateTimeUTC.HasValue && log.EndDateTimeUTC.Value > filter.EndDateUTC.Value)
            {
                return false;
            }

            if (filter.StartDate.HasValue && log.StartDateTime.HasValue && log.StartDateTime.Value < filter.StartDate.Value)
            {
                return false;
            }

            if (filter.EndDate.HasValue && log.EndDateTime.HasValue && log.EndDateTime.Value > filter.EndDate.Value)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A kind of synchronizer: reads the hosts of a source and compares them with the entries that it created before.
    /// </summary>
    public abstract class SyncTypeDescriptor
    {
        #region Properties
        public SyncConnectionType ConnectionType { get; protected set; }

        public string Name { get; protected set; }

        public string SubType { get; protected set; }
        #endregion

        #region Methods
        /// <summary>
        /// The entries that the source holds now, each with its CreationSource set to the synchronizer's ID.
        /// </summary>
        protected abstract Connection[] Discover(Connection synchronizer);

        /// <summary>
        /// The entries that this synchronizer created before.
        /// </summary>
        protected virtual Connection[] GetExistingConnections(Connection synchronizer)
        {
            var creationSource = synchronizer.ID.ToString();
            var connections = synchronizer.IsPrivate ? Managers.PrivateConnectionManager.Connections : Managers.ConnectionManager.Connections;
            return connections
                .Where(c => c != null && string.Equals(c.CreationSource, creationSource, StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }

        public void Sync(SyncConnectionResult result, Connection synchronizer)
        {
            result.BeginTask();
            try
            {
                var action = new SyncConnectionAction(synchronizer);
                var found = this.Discover(synchronizer) ?? new Connection[0];
                var existing = this.GetExistingConnections(synchronizer).ToList();

                foreach (var connection in found)
                {
                    var match = existing.FirstOrDefault(c => SyncTypeDescriptor.IsSameHost(c, connection));
                    if (match == null)
                    {
                        connection.CreationSource = synchronizer.ID.ToString();
                        action.NewConnections.Add(connection);
                        continue;
                    }

                    existing.Remove(match);
                    if (match.Name != connection.Name)
                    {
                        match.Name = connection.Name;
                        action.UpdatedConnections.Add(match);
                    }
                }

                foreach (var connection in existing)
                {
                    if (!string.IsNullOrEmpty(synchronizer.Sync.EntryMismatchDestinationGroup))
                    {
                        action.MovedConnections.Add(connection);
                    }
                    else if (!string.IsNullOrEmpty(synchronizer.Sync.EntryMismatchExpirationMessage))
                    {
                        action.ExpiredConnections.Add(connection);
                    }
                    else
                    {
                        action.DeletedConnections.Add(connection);
                    }
                }

                result.AddAction(action);
            }
            catch (Exception ex)
            {
                Managers.LogManager.LogError(ex);
            }
            finally
            {
                result.EndTask();
            }
        }

        private static bool IsSameHost(Connection a, Connection b)
        {
            return string.Equals(a.Host, b.Host, StringComparison.OrdinalIgnoreCase) && a.ConnectionType == b.ConnectionType;
        }
        #endregion
    }
}

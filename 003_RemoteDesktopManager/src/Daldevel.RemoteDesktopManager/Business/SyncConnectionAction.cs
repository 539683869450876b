using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What one synchronizer found: the entries to add, update, move, expire or delete.
    /// </summary>
    public class SyncConnectionAction
    {
        #region Constructor
        public SyncConnectionAction(Connection source)
        {
            this.Source = source;
        }
        #endregion

        #region Properties
        public List<Connection> DeletedConnections { get; } = new List<Connection>();

        public List<Connection> ExpiredConnections { get; } = new List<Connection>();

        public List<Connection> MovedConnections { get; } = new List<Connection>();

        public List<Connection> NewConnections { get; } = new List<Connection>();

        public Connection Source { get; }

        public List<Connection> UpdatedConnections { get; } = new List<Connection>();
        #endregion
    }
}

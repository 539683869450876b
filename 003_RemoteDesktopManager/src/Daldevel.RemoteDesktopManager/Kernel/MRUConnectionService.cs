using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The entries used last, the most recent first.
    /// </summary>
    public static class MRUConnectionService
    {
        #region Constants
        public const int MaximumCount = 20;
        #endregion

        #region Fields
        private static readonly List<Connection> connections = new List<Connection>();
        #endregion

        #region Properties
        /// <summary>
        /// Whether the tree shows the most recently used entries instead of the data source's entries.
        /// </summary>
        public static bool IsCurrent { get; set; }

        public static Connection[] Connections
        {
            get
            {
                lock (connections)
                {
                    return connections.ToArray();
                }
            }
        }
        #endregion

        #region Methods
        public static void Add(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            lock (connections)
            {
                connections.RemoveAll(c => c.ID == connection.ID);
                connections.Insert(0, connection);

                if (connections.Count > MaximumCount)
                {
                    connections.RemoveRange(MaximumCount, connections.Count - MaximumCount);
                }
            }
        }
        #endregion
    }
}

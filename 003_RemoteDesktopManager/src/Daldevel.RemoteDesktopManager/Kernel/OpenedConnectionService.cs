using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The sessions that are open and whether an entry may be opened once more.
    /// </summary>
    public static class OpenedConnectionService
    {
        #region Properties
        /// <summary>
        /// The entries whose sessions are open, as the session views register them.
        /// </summary>
        public static List<Connection> OpenedConnections { get; } = new List<Connection>();
        #endregion

        #region Methods
        /// <summary>
        /// An entry that opens outside the program may be started again; one that opens embedded is brought forward instead.
        /// </summary>
        public static bool AllowMultipleConnection(Connection connection)
        {
            return connection != null && !connection.OpenEmbedded;
        }

        public static bool IsOpened(Connection connection)
        {
            return connection != null && OpenedConnections.Any(c => c.ID == connection.ID);
        }
        #endregion

        /// <summary>
        /// Whether sessions are still open when the application closes.
        /// </summary>
        public static bool HasOpenedConnectionOnClose()
        {
            return OpenedConnections.Count > 0;
        }

        public static bool HasOpenedSubConnection(Connection connection)
        {
            return connection != null && connection.Children.Any(child => IsOpened(child));
        }

        /// <summary>
        /// Forgets the open sessions when the application closes.
        /// </summary>
        /// <summary>
        /// The entry is no longer opened.
        /// </summary>
        public static void Close(Connection connection)
        {
            if (connection != null)
            {
                OpenedConnections.RemoveAll(c => c.ID == connection.ID);
            }
        }

        public static void Terminate()
        {
            OpenedConnections.Clear();
        }
    }
}

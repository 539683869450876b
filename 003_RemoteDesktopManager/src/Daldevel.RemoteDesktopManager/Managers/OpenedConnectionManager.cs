using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class OpenedConnectionManager
    {
        #region Properties
        /// <summary>
        /// Whether the tree shows the opened sessions instead of the data source's entries.
        /// </summary>
        public static bool IsCurrent { get; set; }

        public static OpenedConnection[] OpenedConnections => OpenedConnectionService.OpenedConnections.Select(c => new OpenedConnection(c)).ToArray();
        #endregion

        #region Methods
        public static bool AllowMultipleConnection(Connection connection)
        {
            return OpenedConnectionService.AllowMultipleConnection(connection);
        }

        /// <summary>
        /// Whether the entry's session is open; with includeChildren, also when one of its child entries' sessions is.
        /// </summary>
        public static bool IsOpened(Connection connection, bool includeChildren)
        {
            if (OpenedConnectionService.IsOpened(connection))
            {
                return true;
            }

            return includeChildren && connection != null && connection.Children.Any(OpenedConnectionService.IsOpened);
        }
        #endregion

        public static bool HasOpenedConnectionOnClose() => OpenedConnectionService.HasOpenedConnectionOnClose();

        public static bool HasOpenedSubConnection(Connection connection) => OpenedConnectionService.HasOpenedSubConnection(connection);

        public static void Close(Connection connection) => OpenedConnectionService.Close(connection);

        public static void Terminate() => OpenedConnectionService.Terminate();
    }
}

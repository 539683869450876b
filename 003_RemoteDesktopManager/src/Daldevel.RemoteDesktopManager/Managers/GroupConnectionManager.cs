using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class GroupConnectionManager
    {
        #region Methods
        public static Connection[] GetAvailableGroups(Connection[] connections, Connection connection)
        {
            return GroupConnectionService.GetAvailableGroups(connections, connection);
        }

        public static IEnumerable<Connection> SplitInGroupConnections(ConnectionEngine engine, string group, bool allowNull, bool isGroup)
        {
            return GroupConnectionService.SplitInGroupConnections(engine, group, allowNull, isGroup);
        }
        #endregion
    }
}

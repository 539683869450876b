using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class MRUConnectionManager
    {
        #region Properties
        public static Connection[] Connections => MRUConnectionService.Connections;

        public static bool IsCurrent => MRUConnectionService.IsCurrent;
        #endregion

        #region Methods
        public static void Add(Connection connection) => MRUConnectionService.Add(connection);
        #endregion
    }
}

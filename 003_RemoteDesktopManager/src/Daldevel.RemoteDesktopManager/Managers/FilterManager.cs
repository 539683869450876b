using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class FilterManager
    {
        #region Properties
        public static string Filter => FilterService.Filter;
        #endregion

        #region Methods
        public static Connection[] GetAllConnectionsFromFilteredConnectionList(Connection[] connections) => FilterService.GetAllConnectionsFromFilteredConnectionList(connections);
        #endregion
    }
}

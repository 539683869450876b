using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class LogOffManager
    {
        #region Methods
        public static void LogOffConnection(Connection connection, bool closing, IBaseEmbeddedView view)
        {
            LogOffService.LogOffConnection(connection, closing, view);
        }
        #endregion
    }
}

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SessionLogsManager
    {
        #region Methods
        public static void DeleteLogFile(Connection connection)
        {
            SessionLogsService.DeleteLogFile(connection);
        }

        public static string GetLogFilePath(Connection connection)
        {
            return SessionLogsService.GetLogFilePath(connection);
        }
        #endregion
    }
}

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Logs the user off the remote session of an entry before it is closed.
    /// </summary>
    public static class LogOffService
    {
        #region Methods
        public static void LogOffConnection(Connection connection, bool closing, IBaseEmbeddedView view)
        {
            if (connection == null || view == null)
            {
                return;
            }

            LogService.LogInfo(string.Format("Logging off the session of {0}{1}.", connection.Name, closing ? " before closing it" : string.Empty));
            view.LogOffMacro();
        }
        #endregion
    }
}

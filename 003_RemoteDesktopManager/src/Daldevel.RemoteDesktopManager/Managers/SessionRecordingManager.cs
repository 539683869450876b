using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SessionRecordingManager
    {
        #region Methods
        public static bool IsSupported(BaseConnectionDataSource dataSource)
        {
            return SessionRecordingService.IsSupported(dataSource);
        }
        #endregion
    }
}

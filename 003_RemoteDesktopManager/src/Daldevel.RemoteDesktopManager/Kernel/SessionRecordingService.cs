using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Session recording: kept by the advanced data sources only, where the recordings are stored.
    /// </summary>
    public static class SessionRecordingService
    {
        #region Methods
        public static bool IsSupported(BaseConnectionDataSource dataSource)
        {
            return dataSource != null && dataSource.IsAdvancedDataSource && !dataSource.IsOffline;
        }
        #endregion
    }
}

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Online.SDK;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class BackupManager
    {
        #region Properties
        public static string DestinationName => BackupService.DestinationName;

        public static bool IsConfigured => BackupService.IsConfigured;

        public static bool IsConnected => BackupService.IsConnected;

        public static bool IsExpired => BackupService.IsExpired;

        public static bool IsSupported => BackupService.IsSupported;
        #endregion

        #region Methods
        public static RDMOBackupHistory BackupForce(BaseConnectionDataSource dataSource, Connection[] connections, int entryCount) => BackupService.BackupForce(dataSource, connections, entryCount);

        public static bool EnsureReady() => BackupService.EnsureReady();
        #endregion
    }
}

using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SubConnectionManager
    {
        #region Properties
        /// <summary>
        /// Whether entries of the current data source may have sub connections.
        /// </summary>
        public static bool IsSupported => DataSourceService.DataSource != null && !DataSourceService.DataSource.IsReadOnly;
        #endregion
    }
}

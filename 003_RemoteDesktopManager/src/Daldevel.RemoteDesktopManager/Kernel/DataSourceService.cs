using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The data sources of the options, and the one that is open.
    /// </summary>
    public static class DataSourceService
    {
        #region Properties
        public static BaseConnectionDataSource DataSource { get; set; }
        #endregion
    }
}

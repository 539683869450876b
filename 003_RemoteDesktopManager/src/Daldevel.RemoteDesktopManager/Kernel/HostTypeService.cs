namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The hosts kept in the data source, where a session can take its host from.
    /// </summary>
    public static class HostTypeService
    {
        #region Properties
        /// <summary>
        /// Whether the open data source keeps a host repository: only the server data sources do.
        /// </summary>
        public static bool IsRepositorySupported
        {
            get
            {
                var dataSource = DataSourceService.DataSource;
                return dataSource != null && (dataSource.DataSourceType == DataSourceType.RDMS || dataSource.DataSourceType == DataSourceType.Hub);
            }
        }
        #endregion
    }
}

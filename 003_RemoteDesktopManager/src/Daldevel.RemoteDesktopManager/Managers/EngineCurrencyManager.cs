using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The connection engines in use: the one of the current data source, and the one the user interface shows.
    /// </summary>
    public static class EngineCurrencyManager
    {
        #region Properties
        public static ConnectionEngine CurrentUIEngine => DataSourceEngine;

        public static ConnectionEngine DataSourceEngine => ConnectionManager.DataSource?.Engine;

        public static ConnectionEngine PrivateVaultEngine => GetPrivateVaultEngineFromDataSource(ConnectionManager.DataSource);
        #endregion

        #region Methods
        /// <summary>
        /// The engine of a data source, or of the private vault, by its ID.
        /// </summary>
        public static ConnectionEngine Engine(System.Guid dataSourceID)
        {
            foreach (var dataSource in DataSourceService.DataSources)
            {
                if (dataSource.ID == dataSourceID)
                {
                    return dataSource.Engine;
                }

                if (dataSource.PrivateVaultDataSource?.ID == dataSourceID)
                {
                    return dataSource.PrivateVaultDataSource.Engine;
                }
            }

            return null;
        }

        public static ConnectionEngine GetPrivateVaultEngineFromDataSource(BaseConnectionDataSource dataSource)
        {
            return PrivateConnectionService.FindPrivateDataSource(dataSource)?.Engine;
        }
        #endregion
    }
}

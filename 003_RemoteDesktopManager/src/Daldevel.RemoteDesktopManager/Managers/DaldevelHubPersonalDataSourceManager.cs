using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The data keys of the personal Hub data sources, kept in memory while they are connected; offline, a data source opens only while its key is kept.
    /// </summary>
    public static class DaldevelHubPersonalDataSourceManager
    {
        #region Fields
        private static readonly Dictionary<Guid, byte[]> DataKeys = new Dictionary<Guid, byte[]>();
        #endregion

        #region Methods
        public static bool ConnectOffline(HubPersonalConnectionDataSource dataSource)
        {
            return dataSource != null && HasDataKey(dataSource.ID);
        }

        public static void Disconnect(Guid dataSourceID)
        {
            lock (DataKeys)
            {
                DataKeys.Remove(dataSourceID);
            }
        }

        public static byte[] GetDataKey(Guid dataSourceID)
        {
            lock (DataKeys)
            {
                return DataKeys.TryGetValue(dataSourceID, out var key) ? key : null;
            }
        }

        public static bool HasDataKey(Guid dataSourceID)
        {
            return GetDataKey(dataSourceID) != null;
        }
        #endregion
    }
}

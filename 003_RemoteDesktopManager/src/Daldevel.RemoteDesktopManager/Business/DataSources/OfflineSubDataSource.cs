using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The part of a data source that takes it offline and back online, and readies the entries read from its offline cache.
    /// </summary>
    public class OfflineSubDataSource : SubDataSource
    {
        #region Properties
        public virtual bool ClearOfflineOnLoad => true;

        public bool IsLocked { get; set; }
        #endregion

        #region Methods
        public virtual void GoOffline()
        {
        }

        public virtual void GoOnline()
        {
            this.IsLocked = false;
        }

        public virtual void PrepareConnections(List<Connection> connections)
        {
        }
        #endregion
    }
}

using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The entries recently used. Kept locally unless a data source keeps them remotely.
    /// </summary>
    public class MRUSubDataSource : SubDataSource
    {
        #region Properties
        public virtual bool IsRemote => false;
        #endregion

        #region Methods
        public virtual void AddMRU(Connection connection)
        {
        }

        public virtual void ClearMRUs()
        {
        }

        public virtual List<MRUConnection> GetMRUs()
        {
            return new List<MRUConnection>();
        }
        #endregion
    }
}

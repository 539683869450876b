using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The log of a data source: the entries opened and closed. A data source that keeps no log returns none.
    /// </summary>
    public class LogSubDataSource : SubDataSource
    {
        #region Methods
        public virtual ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            return new ConnectionLogEntity[0];
        }
        #endregion
    }
}

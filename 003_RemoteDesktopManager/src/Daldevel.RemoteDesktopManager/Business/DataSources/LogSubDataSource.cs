using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The log of a data source: the entries opened and closed. A data source that keeps no log returns none.
    /// </summary>
    public class LogSubDataSource : SubDataSource
    {
        #region Properties
        public virtual bool IsCustomResurrectSupported => false;

        public virtual bool IsCustomRevertSupported => false;

        public virtual bool IsDeleteLogSupported => false;

        public virtual bool IsFlagAsClosedAutomaticallySupported => false;

        public virtual bool IsFlagAsClosedPermissionSupported => false;

        public virtual bool IsGetOpenedConnectionsFromAllVaultsSupported => false;

        public virtual bool IsSupported => false;

        public virtual bool IsVersionHistoryDeleteSupported => false;

        public virtual bool IsVersionHistorySupported => false;
        #endregion

        #region Methods
        public virtual Connection GetConnectionFromHistory(System.Guid connectionID, int historyID, System.Guid historyUuid)
        {
            return null;
        }

        public virtual ConnectionHistoryEntity[] GetHistory(System.Guid connectionID)
        {
            return new ConnectionHistoryEntity[0];
        }

        public virtual ConnectionHistoryEntity[] GetHistoryDeleted()
        {
            return new ConnectionHistoryEntity[0];
        }

        public virtual ConnectionLogEntity[] GetOpenedConnectionInfo(System.Guid connectionID)
        {
            return new ConnectionLogEntity[0];
        }

        public virtual ConnectionLogEntity[] GetOpenedConnections()
        {
            return new ConnectionLogEntity[0];
        }

        public virtual ConnectionLogEntity[] GetOpenedConnectionsAllVaults()
        {
            return new ConnectionLogEntity[0];
        }

        public virtual void LogConnectionClosed(LogConnectionClosedInfo log)
        {
        }

        /// <summary>
        /// Writes the opening of a session to the log.
        /// </summary>
        public void LogConnectionOpened(LogConnectionOpenedInfo info)
        {
            this.InsertLog(info);
        }

        public virtual int ResurrectEntries(ConnectionHistoryEntity[] connectionsEntities)
        {
            return 0;
        }

        public virtual void RevertEntry(ConnectionHistoryEntity history)
        {
        }

        protected virtual void InsertLog(LogConnectionOpenedInfo info)
        {
        }

        public virtual ConnectionLogEntity[] GetLog(LogFilter filter)
        {
            return new ConnectionLogEntity[0];
        }
        #endregion
    }
}

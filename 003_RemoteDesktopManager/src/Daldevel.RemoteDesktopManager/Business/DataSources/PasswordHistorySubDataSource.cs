namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The former passwords of the entries. Kept in the entries unless a data source keeps them remotely.
    /// </summary>
    public class PasswordHistorySubDataSource : SubDataSource
    {
        #region Properties
        public virtual bool AllowClearHistory => false;

        public virtual bool ArePasswordAndEntryHistoriesLinked => false;

        public virtual bool IsRemote => false;
        #endregion

        #region Methods
        public virtual void ClearPasswordHistory(Connection connection)
        {
        }

        public virtual PasswordHistory[] Get(Connection connection)
        {
            return new PasswordHistory[0];
        }

        public virtual PasswordHistory[] GetForPasswordList(Connection connection, string passwordListItemId)
        {
            return new PasswordHistory[0];
        }
        #endregion
    }
}

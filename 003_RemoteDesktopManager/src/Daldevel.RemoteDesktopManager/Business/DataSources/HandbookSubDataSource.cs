namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The documentation pages of the entries. A data source that keeps none has no pages.
    /// </summary>
    public class HandbookSubDataSource : SubDataSource
    {
        #region Properties
        public virtual bool IsSupported => false;

        public virtual bool SearchSupported => false;
        #endregion

        #region Methods
        public virtual void CreateHandbookPage(ConnectionHandbookPage handbook)
        {
        }

        public virtual void DeleteHandbookPage(ConnectionHandbookPage handbook)
        {
        }

        public virtual void DeleteHandbookPageHistory(ConnectionHandbookPageHistory handbookPageHistory)
        {
        }

        public virtual ConnectionHandbookPage[] GetHandbookPages(Connection connection)
        {
            return new ConnectionHandbookPage[0];
        }

        public virtual ConnectionHandbookPageHistory[] GetHandbookPagesHistory(Connection connection)
        {
            return new ConnectionHandbookPageHistory[0];
        }

        public virtual void UpdateHandbookPage(ConnectionHandbookPage handbookPage)
        {
        }
        #endregion
    }
}

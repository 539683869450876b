namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// A part of a data source (attachments, logs, security ...) that works on the data source's storage.
    /// </summary>
    public class SubDataSource
    {
        #region Properties
        public BaseConnectionDataSource DataSource { get; set; }

        public BaseConnectionDataSource Parent
        {
            get { return this.DataSource; }
            set { this.DataSource = value; }
        }
        #endregion
    }
}

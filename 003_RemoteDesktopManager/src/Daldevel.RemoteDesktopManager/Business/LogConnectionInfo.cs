using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a log line of an entry tells: the entry, where it is kept, a message and when it happened.
    /// </summary>
    public abstract class LogConnectionInfo
    {
        #region Constructors
        protected LogConnectionInfo(Connection connection, string dataSourceID, string repositoryID, string message)
        {
            this.Connection = connection;
            this.DataSourceID = dataSourceID;
            this.RepositoryID = repositoryID;
            this.Message = message;
            this.StartDateTime = DateTime.Now;
            this.StartDateTimeUtc = DateTime.UtcNow;
            this.HandleException = true;
        }
        #endregion

        #region Properties
        public string Comment { get; set; }

        public Connection Connection { get; set; }

        public string DataSourceID { get; set; }

        public DateTime? EndDateTime { get; set; }

        public DateTime? EndDateTimeUtc { get; set; }

        public bool HandleException { get; set; }

        public string Message { get; set; }

        public string RepositoryID { get; set; }

        public DateTime StartDateTime { get; set; }

        public DateTime StartDateTimeUtc { get; set; }
        #endregion
    }
}

using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A log line written while offline, kept in a file until it can be sent to the data source.
    /// </summary>
    [Serializable]
    public class OfflineData
    {
        #region Constructors
        public OfflineData()
        {
        }

        public OfflineData(LogConnectionInfoType logType)
        {
            this.LogType = logType;
        }
        #endregion

        #region Properties
        public int? ActiveTime { get; set; }

        public ConnectionLogCloseMode CloseMode { get; set; }

        public string ClosePrompt { get; set; }

        public string Comment { get; set; }

        public Connection Connection { get; set; }

        public string ConnectionID { get; set; }

        public string DataSourceID { get; set; }

        public DateTime? EndDateTime { get; set; }

        public DateTime? EndDateTimeUtc { get; set; }

        public bool IsEmbedded { get; set; }

        public LogConnectionInfoType LogType { get; set; }

        public string Message { get; set; }

        public OpenConnectionMode OpenConnectionMode { get; set; }

        public string Prompt { get; set; }

        public string RepositoryID { get; set; }

        public string ResultID { get; set; }

        public Guid? ResultIDAsGuid => Guid.TryParse(this.ResultID, out var id) ? id : (Guid?)null;

        public DateTime StartDateTime { get; set; }

        public DateTime StartDateTimeUtc { get; set; }

        public bool SupportClose { get; set; }
        #endregion
    }
}

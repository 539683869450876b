using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The log line written when an entry is opened.
    /// </summary>
    public class LogConnectionOpenedInfo : LogConnectionInfo
    {
        #region Constructors
        public LogConnectionOpenedInfo(Connection connection, string dataSourceID, string repositoryID, string message, string hostUserName, Guid? resultID)
            : base(connection, dataSourceID, repositoryID, message)
        {
            this.HostUserName = hostUserName;
            this.ResultID = resultID;
        }
        #endregion

        #region Properties
        public ConnectionLogMessage ConnectionLogMessage { get; set; } = ConnectionLogMessage.Opened;

        public string HostUserName { get; set; }

        public bool IsEmbedded { get; set; }

        public OpenConnectionMode OpenConnectionMode { get; set; }

        public string Prompt { get; set; }

        public Guid? ResultID { get; set; }

        public bool SupportClose { get; set; }
        #endregion

        #region Methods
        public Entities.ConnectionLogEntity ToConnectionLogEntity()
        {
            return new Entities.ConnectionLogEntity
            {
                ID = this.ResultID ?? Guid.NewGuid(),
                ConnectionID = this.Connection?.ID,
                ConnectionName = this.Connection?.Name,
                ConnectionTypeName = this.Connection?.ConnectionTypeName,
                GroupName = this.Connection?.Group,
                RepositoryID = Guid.TryParse(this.RepositoryID, out Guid repositoryID) ? repositoryID : (Guid?)null,
                Message = this.Message,
                Comment = this.Comment,
                Prompt = this.Prompt,
                IsEmbedded = this.IsEmbedded,
                MessageType = (int)this.ConnectionLogMessage,
                Username = this.HostUserName,
                StartDateTime = this.StartDateTime,
                StartDateTimeUTC = this.StartDateTimeUtc,
                EndDateTime = this.EndDateTime,
                EndDateTimeUTC = this.EndDateTimeUtc
            };
        }
        #endregion
    }
}

using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Serializable]
    public class ConnectionLogEntity
    {
        public Guid ID { get; set; }

        public Guid? ConnectionID { get; set; }

        public string ConnectionName { get; set; }

        public string ConnectionTypeName { get; set; }

        public string GroupName { get; set; }

        public string RepositoryName { get; set; }

        public string Message { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public DateTime? StartDateTimeUTC { get; set; }

        public DateTime? EndDateTimeUTC { get; set; }

        public TimeSpan? ActiveTime { get; set; }

        public string Username { get; set; }

        public string LoggedUserName { get; set; }

        public string TicketNumber { get; set; }

        public string MachineName { get; set; }

        public string Prompt { get; set; }

        public string ClosePrompt { get; set; }

        [XmlIgnore]
        public TimeSpan? Duration => this.EndDateTime - this.StartDateTime;

        public string Application { get; set; }

        public string Comment { get; set; }

        public string HostName { get; set; }

        public bool? IsEmbedded { get; set; }

        public string ManualClosedBy { get; set; }

        public DateTime? ManualEndDateTime { get; set; }

        public int? MessageType { get; set; }

        public string Version { get; set; }

        public bool CanModify { get; set; }

        public DateTime? CreationDate { get; set; }

        public Guid? RepositoryID { get; set; }
    }
}

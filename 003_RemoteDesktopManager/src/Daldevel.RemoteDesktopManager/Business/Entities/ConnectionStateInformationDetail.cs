using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A hold that a user has on an entry: a check-out or an edit lock.
    /// </summary>
    [Serializable]
    public class ConnectionStateInformationDetail
    {
        public string Comment { get; set; }

        public Guid ConnectionID { get; set; }

        public string CreationLoggedUserName { get; set; }

        public DateTime CreationDateTimeUtc { get; set; } = DateTime.UtcNow;

        public Guid CreationUserInfoID { get; set; }

        public DateTime? ExpirationDateTimeUtc { get; set; }

        public bool IsExpired => this.ExpirationDateTimeUtc.HasValue && this.ExpirationDateTimeUtc.Value <= DateTime.UtcNow;

        public ConnectionStateType State { get; set; }
    }
}

using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A request for temporary access to an entry: who asked for what, for how long, and where it stands.
    /// </summary>
    public class AccessRequestEntity
    {
        #region Properties
        public DateTime? AuthorizationDate { get; set; }

        public DateTime? AuthorizationExpirationDate { get; set; }

        public string AuthorizationMessage { get; set; }

        public string ConnectionID { get; set; }

        public string ID { get; set; }

        public bool Locked { get; set; }

        public string LockedByID { get; set; }

        public AccessRequestAction RequestedAction { get; set; }

        public DateTime RequestedDate { get; set; }

        /// <summary>
        /// How long the access was asked for, as shown to the user: "2 h 30 min".
        /// </summary>
        public string RequestedDurationDisplay
        {
            get
            {
                if (!this.RequestedExpirationDate.HasValue)
                {
                    return string.Empty;
                }

                TimeSpan duration = this.RequestedExpirationDate.Value - this.RequestedDate;
                return duration.TotalHours >= 1 ? $"{(int)duration.TotalHours} h {duration.Minutes} min" : $"{duration.Minutes} min";
            }
        }

        public DateTime? RequestedExpirationDate { get; set; }

        public string RequestedLoggedUserName { get; set; }

        public string RequestedToID { get; set; }

        public string RequestedUserID { get; set; }

        public AccessRequestStatus Status { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Whether the request still stands: waiting for an answer, or approved and not expired.
        /// </summary>
        public bool IsActive()
        {
            if (this.Status == AccessRequestStatus.Procesing)
            {
                return true;
            }

            return this.Status == AccessRequestStatus.Approved && (!this.AuthorizationExpirationDate.HasValue || this.AuthorizationExpirationDate.Value > DateTime.UtcNow);
        }
        #endregion
    }
}

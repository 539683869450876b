using System;

namespace Daldevel.RemoteDesktopManager.Business.Security
{
    /// <summary>
    /// The rights of the logged user, kept in the offline cache to apply them while offline.
    /// </summary>
    [Serializable]
    public class SecurityInfo
    {
        #region Properties
        public bool CanAdd { get; set; }

        public bool CanDelete { get; set; }

        public bool CanEdit { get; set; }

        public Guid[] GroupInfos { get; set; }

        public bool IsAdministrator { get; set; }

        public string OfflineHash { get; set; }

        public string OfflineUser { get; set; }

        public string[] SecurityValues { get; set; }

        public Guid UserInfoID { get; set; }

        public string UserOverrideString { get; set; }
        #endregion
    }
}

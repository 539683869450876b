using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the administrator's policy allows on this computer.
    /// </summary>
    [Serializable]
    public class Policy
    {
        #region Properties
        public bool DisableMyAccountSettings { get; set; }

        public bool DisableImportInPrivateVault { get; set; }

        public bool DisableMyPersonalCredentials { get; set; }

        public bool DisableOnlineAccount { get; set; }

        public OfflineMode OfflineMode { get; set; } = OfflineMode.All;
        #endregion

        public bool ForceRefreshBeforeEditEntry { get; set; }

        public bool DisableAzureInteractivePersistentLogin { get; set; }

        public bool DisableSaveDataSourcePassword { get; set; }
    }
}

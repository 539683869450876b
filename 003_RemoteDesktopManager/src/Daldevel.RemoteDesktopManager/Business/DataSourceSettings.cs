using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataSourceSettings
    {
        public bool AllowSendKeyPassword { get; set; }

        public bool EnableSynchronizationByNonAdministrators { get; set; }

        #region Custom user password
        public int CustomUserPasswordMinimumLength { get; set; }

        public int CustomUserPasswordMinimumLowercase { get; set; }

        public int CustomUserPasswordMinimumNumeric { get; set; }

        public int CustomUserPasswordMinimumSymbols { get; set; }

        public int CustomUserPasswordMinimumUppercase { get; set; }

        public PasswordPwnedUsage CustomUserPasswordPwnedUsage { get; set; }

        public string CustomUserPasswordTemplateID { get; set; }

        public PasswordComplexityTemplateUsage CustomUserPasswordTemplateUsage { get; set; }

        public List<PasswordConfiguration> PasswordConfigurationTemplates { get; set; } = new List<PasswordConfiguration>();
        #endregion

        #region Offline
        public DefaultBoolean AutoLockGoOfflineIfAvailable { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AutoLockOnGoOffline { get; set; } = DefaultBoolean.Default;

        public OfflineMode OfflineMode { get; set; } = OfflineMode.All;

        public int OfflineModeDocumentSyncMaximumFileSize { get; set; } = 5;

        public int OfflineModeExpiration { get; set; }

        public bool PromptForTwoFactorBeforeGoingOffline { get; set; }

        public string SecurityProviderName { get; set; }
        #endregion
    }
}

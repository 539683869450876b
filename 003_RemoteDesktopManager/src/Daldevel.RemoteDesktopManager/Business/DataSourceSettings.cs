using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public class DataSourceSettings : Interfaces.IPermissionsProvider
    {
        public string SecurityProviderSettings { get; set; }

        public bool AllowCredentialRepositoryInPrivateVault { get; set; }

        public bool AllowOfflineMode { get; set; }

        public bool IncludePrivateVaultLogs { get; set; }

        public bool AllowSendKeyPassword { get; set; }

        public bool DisableSharedPassword { get; set; }

        /// <summary>
        /// The names of the entry types that may not be added to the data source.
        /// </summary>
        public List<string> ExcludedConnectionTypes { get; set; } = new List<string>();

        public DefaultBoolean AllowSubConnection { get; set; } = DefaultBoolean.Default;

        public bool CheckMaximalVersion { get; set; }

        public bool CheckMinimalVersion { get; set; }

        public string DBID { get; set; }

        public string DefaultPasswordTemplate { get; set; }

        public bool DisablePrivateVault { get; set; }

        public PasswordComplexityUsage PasswordComplexityUsage { get; set; }

        public DataSourcePermission[] Permissions { get; set; } = new DataSourcePermission[0];

        public PermissionDataSourceSecurityRoleInfo GetPermissions(SecurityRoleDataSourceRight right)
        {
            foreach (DataSourcePermission permission in this.Permissions ?? new DataSourcePermission[0])
            {
                if (permission.Right == right)
                {
                    return new PermissionDataSourceSecurityRoleInfo(right) { Override = permission.Override, Roles = permission.Roles ?? new string[0] };
                }
            }

            return new PermissionDataSourceSecurityRoleInfo(right);
        }

        public void SetPermissions(PermissionDataSourceSecurityRoleInfo info)
        {
            var permissions = new List<DataSourcePermission>();

            foreach (DataSourcePermission permission in this.Permissions ?? new DataSourcePermission[0])
            {
                if (permission.Right != info.Right)
                {
                    permissions.Add(permission);
                }
            }

            permissions.Add(new DataSourcePermission { Right = info.Right, Override = info.Override, Roles = info.Roles ?? new string[0] });
            this.Permissions = permissions.ToArray();
        }

        public string RDMMaximalVersion { get; set; }

        public string RDMMinimalVersion { get; set; }

        public bool AllowShortcuts { get; set; } = true;

        public bool DisableExportVaultMenus { get; set; }

        public bool DisableLocalFavorites { get; set; }

        public bool UseLegacySecurity { get; set; }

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

        public bool AllowVirtualGroups { get; set; }

        public int AutoCheckInAfter { get; set; }

        public bool IsAutoCheckIn { get; set; }

        public bool PromptRefreshAllVaultsOnStartup { get; set; }

        public string ConnectionUnsafePassword { get; set; }

        public string DefaultTags { get; set; } = string.Empty;

        public bool AllowClipboardPassword { get; set; }

        public bool AllowDatasourceDomainVariable { get; set; }

        public bool AllowDatasourcePasswordVariable { get; set; }

        public bool AllowDatasourceUsernameVariable { get; set; }

        public bool AllowRevealPassword { get; set; }

        public bool AllowRightsPropagationByRole { get; set; }

        public bool CheckMaximalVersionLinux { get; set; }

        public bool CheckMaximalVersionMac { get; set; }

        public bool CheckMinimalVersionLinux { get; set; }

        public bool CheckMinimalVersionMac { get; set; }

        public bool DisableAutoUpdate { get; set; }

        public bool DisableAutoUpdateLinux { get; set; }

        public bool DisableAutoUpdateMac { get; set; }

        public bool DisablePasswordVariable { get; set; }

        public bool DisableToolPassword { get; set; }

        public bool DisableUserSpecificSettingsPassword { get; set; }

        public bool ForbiddenPasswordsCaseSensitive { get; set; }

        public bool ForceDefaultPasswordTemplate { get; set; }

        public bool RecordingServerEnabled { get; set; }

        public string MaximalLinuxVersionMessage { get; set; }

        public string MaximalMacVersionMessage { get; set; }

        public string MaximalVersionMessage { get; set; }

        public string MinimalLinuxVersionMessage { get; set; }

        public string MinimalMacVersionMessage { get; set; }

        public string MinimalVersionMessage { get; set; }

        public string RDMInstallerPath { get; set; }

        public string RDMInstallerPathLinux { get; set; }

        public string RDMInstallerPathMac { get; set; }

        public string RDMMaximalVersionLinux { get; set; }

        public string RDMMaximalVersionMac { get; set; }

        public string RDMMinimalVersionLinux { get; set; }

        public string RDMMinimalVersionMac { get; set; }

        public string RecordingServerAuthenticationToken { get; set; }

        public string RecordingServerName { get; set; }

        public string RecordingStoragePath { get; set; }

        public ForbiddenPasswordUsage ForbiddenPasswordUsage { get; set; }

        public string[] ForbiddenPasswords { get; set; } = new string[0];

        public ForbiddenPasswordVerificationMode ForbiddenPasswordsVerificationMode { get; set; }

        public List<DataSourceLicense> Licenses { get; set; } = new List<DataSourceLicense>();

        public int PasswordHistory { get; set; }

        public PasswordPwnedUsage PasswordPwnedUsage { get; set; }

        public PasswordStrengthCalculator PasswordStrengthMethod { get; set; }

        public int RecordingServerCommunicationPort { get; set; }

        public SessionRecordingType SSHSessionRecordingType { get; set; }

        public string SelectedTimeZoneID { get; set; } = TimeZoneInfo.Local.Id;

        [System.Xml.Serialization.XmlIgnore]
        public TimeZoneInfo SelectedTimeZone
        {
            get
            {
                try
                {
                    return string.IsNullOrEmpty(this.SelectedTimeZoneID) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(this.SelectedTimeZoneID);
                }
                catch (TimeZoneNotFoundException)
                {
                    return TimeZoneInfo.Local;
                }
            }
        }

        public ConnectionPermission[] VaultPermissions { get; set; } = new ConnectionPermission[0];

        public DataSourceSettings Clone()
        {
            return (DataSourceSettings)Managers.SerializationManager.LoadObjectFromString(Managers.SerializationManager.SaveObjectToString(this), typeof(DataSourceSettings));
        }

        public PermissionSecurityRoleInfo GetVaultPermissions(SecurityRoleRight right)
        {
            var permission = (this.VaultPermissions ?? new ConnectionPermission[0]).FirstOrDefault(p => p.Right == right);
            return permission == null
                ? new PermissionSecurityRoleInfo(right)
                : new PermissionSecurityRoleInfo(right) { Override = permission.Override, Roles = permission.Roles ?? new string[0] };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The application's options, kept in the option file.
    /// </summary>
    [Serializable]
    public class Option : IOption
    {
        #region Offline
        public DebugLevel[] DebugLevels { get; set; } = new DebugLevel[0];

        public List<string> DeleteOnStartUp { get; set; } = new List<string>();

        public bool DisableExecuteTypingMacroBalloon { get; set; }

        public bool DisableOfflineMultiThread { get; set; }

        public string LastOpenedPlayList { get; set; }

        public SerialToken LocalLicenseToken { get; set; }

        public bool OpenSessionShortcutSilent { get; set; }

        public bool ReconnectOnDoubleClick { get; set; }

        public int SynchronizerAutomaticRefreshTimer { get; set; } = 60;

        public int MRUMaxItem { get; set; } = 10;

        public bool SynchronizerEnableExecution { get; set; } = true;

        public bool SynchronizerForceAutomaticRefresh { get; set; }

        public OfflineEngineType OfflineEngineType { get; set; }

        [XmlIgnore]
        public SecureString OfflinePassword
        {
            get { return (this.OfflinePasswordHash ?? string.Empty).ToSecureString(); }
            set { this.OfflinePasswordHash = value.FromSecureString(); }
        }

        public string OfflinePasswordHash { get; set; }

        public OfflineSecurity OfflineSecurity { get; set; }

        public bool PromptForOfflineAccess { get; set; }

        public SecretServerVersion SecretServerVersion { get; set; } = SecretServerVersion.SS_10_8_OR_GREATER;

        public bool IsDebugLevel(DebugLevel level)
        {
            return this.DebugLevels != null && this.DebugLevels.Contains(level);
        }
        #endregion

        #region User interface
        public bool AutoLockOnMinimize { get; set; }

        public LinuxUITheme LinuxTheme { get; set; }

        public bool UseClassicDashboardOverview { get; set; }

        public bool EnableSessionLogging { get; set; }

        public bool EnableDaldevelTerminalLogging { get; set; }

        public TerminalOption Terminal { get; set; } = new TerminalOption();

        public bool AutoCloseTabOnDisconnect { get; set; }

        public bool RDPLogOffWhenDisconnecting { get; set; }

        public LocalLogRecordType LocalLogRecord { get; set; }
        #endregion

        #region Security
        [XmlIgnore]
        public SecureString ApplicationPassword
        {
            get { return (this.ApplicationPasswordHash ?? string.Empty).ToSecureString(); }
            set { this.ApplicationPasswordHash = value.FromSecureString(); }
        }

        public bool ApplicationPasswordEncrypt { get; set; }

        public string ApplicationPasswordHash { get; set; }

        public bool DisableLockFileMenu { get; set; }
        #endregion

        #region Menus and tray
        public bool ContextMenuIncludeProperties { get; set; } = true;

        public CredentialCopyOptionMode CredentialCopyOption { get; set; }

        public UIElementVisibility TrayiconVisibility { get; set; }
        #endregion

        #region Accounts
        public string DaldevelAccountUsername { get; set; }

        public bool DisableLicensesWarnings { get; set; }

        public int NotificationExpiringDays { get; set; } = 30;

        public string RDMOUserName { get; set; }
        #endregion

        #region User activity report
        public DateFilter UserAccessDateFilter { get; set; } = DateFilter.Last7Days;

        public ConnectionLogGridDateKind UserAccessDateKind { get; set; } = ConnectionLogGridDateKind.Timestamp;

        public DateTime? UserAccessEndDate { get; set; }

        public DateTime? UserAccessStartDate { get; set; }
        #endregion

        public bool AllowMultipleConnectionPerSession { get; set; }

        public bool AutoFocusTabOnItemSelect { get; set; }

        public bool CheckCheckedOutConnectionOnClose { get; set; } = true;

        public bool CheckOpenedConnectionOnClose { get; set; } = true;

        public bool ClearFilterOnOpenConnection { get; set; }

        public bool ConfirmExit { get; set; } = true;

        public bool ForceFullReconnectWithRDPGateway { get; set; }

        public ReconnectMode RDPReconnectMode { get; set; } = ReconnectMode.Default;

        public bool ReOpenLastDatasource { get; set; } = true;

        public bool RefreshBeforeEdit { get; set; }

        public bool ExpandSelectionTreeView { get; set; }

        public bool ResolvePMProURLIntoIPAddress { get; set; }

        public string TrueKeyDeviceID { get; set; }

        public string TrueKeyDeviceToken { get; set; }

        public string DefaultMailToBody { get; set; }

        public string DefaultMailToSubject { get; set; }

        public bool AllowMultiInstance { get; set; }

        public bool AlwaysRestoreWhenOpeningExternal { get; set; }

        public bool AutoFocusDashboard { get; set; } = true;

        public bool AutoFocusItemOnTabSelect { get; set; }

        public bool AutoLockOnIdle { get; set; }

        public int AutoLockTimeOut { get; set; } = 15;

        public string CurrentLanguage { get; set; }

        public bool DisableDragAndDrop { get; set; }

        public bool DisableHttpLinker { get; set; }

        public bool DisableHttpLinkerPrivateVault { get; set; }

        public string DuplicateEntryStartAtFormat { get; set; }

        public string DuplicateEntrySuffix { get; set; } = " - Copy";

        public DuplicateEntrySuffixMethod DuplicateEntrySuffixMethod { get; set; }

        public string EncryptionInfo { get; set; }

        public string GoogleAuthenticatorAccountNameOverride { get; set; }

        public int HttpBrowserLinkerRDMPort { get; set; } = 19443;

        public JumpDisplayClue JumpDisplayClue { get; set; }

        public bool MinimizeOnClose { get; set; }

        public bool SaveViewPasswordMaskPasswordState { get; set; }

        public ShortcutOverlayMode ShortcutOverlayMode { get; set; }

        public bool ShowCredentialInTrayIcon { get; set; }

        public bool ShowFavoriteInConnectionList { get; set; } = true;

        public bool ShowOnlyFavoriteInTrayIcon { get; set; }

        public UIElementVisibility TaskbarVisibility { get; set; }

        public bool TrayiconIncludeAdhocRDP { get; set; } = true;

        public bool TrayiconIncludeDataSources { get; set; } = true;

        public bool TrayiconIncludeExternalTools { get; set; } = true;

        public bool TrayiconIncludeMaximize { get; set; } = true;

        public bool TrayiconIncludeMRU { get; set; } = true;

        public bool TrayiconIncludeOpenedSessions { get; set; } = true;

        public bool TrayiconIncludePlayList { get; set; } = true;

        public bool TrayiconIncludeQuickConnect { get; set; } = true;

        public bool TrayiconIncludeRestore { get; set; } = true;

        public bool TrayiconIncludeSessions { get; set; } = true;

        public bool TrayiconIncludeVaults { get; set; } = true;

        /// <summary>
        /// The browser extensions linked to the application, one "id|key|name|creation date|last used date" line each.
        /// </summary>
        public List<string> DwlData { get; set; } = new List<string>();

        public string[] GetDwlData()
        {
            return (this.DwlData ?? new List<string>()).ToArray();
        }

        public void RemoveDwlKey(string id)
        {
            this.DwlData?.RemoveAll(data => data.Split('|')[0] == id);
        }

        public bool ApplicationPasswordIntegrated { get; set; }

        public string LockGoogleAuthenticatorKey { get; set; }

        public string LockYubikey { get; set; }

        public string CloudAuthority { get; set; }
    }
}

using System.Collections.Generic;
using System.Security;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    public interface IOption
    {
        List<string> DeleteOnStartUp { get; set; }


        bool DisableExecuteTypingMacroBalloon { get; set; }
        bool DisableOfflineMultiThread { get; set; }

        string LastOpenedPlayList { get; set; }

        SerialToken LocalLicenseToken { get; set; }

        bool OpenSessionShortcutSilent { get; set; }

        bool ReconnectOnDoubleClick { get; set; }

        int SynchronizerAutomaticRefreshTimer { get; set; }

        int MRUMaxItem { get; set; }

        bool SynchronizerEnableExecution { get; set; }

        bool SynchronizerForceAutomaticRefresh { get; set; }

        OfflineEngineType OfflineEngineType { get; set; }

        SecureString OfflinePassword { get; set; }

        OfflineSecurity OfflineSecurity { get; set; }

        bool PromptForOfflineAccess { get; set; }

        SecretServerVersion SecretServerVersion { get; set; }

        bool AutoLockOnMinimize { get; set; }

        SecureString ApplicationPassword { get; set; }

        bool ApplicationPasswordEncrypt { get; set; }

        bool ContextMenuIncludeProperties { get; set; }

        CredentialCopyOptionMode CredentialCopyOption { get; set; }

        string DaldevelAccountUsername { get; set; }

        bool DisableLicensesWarnings { get; set; }

        bool DisableLockFileMenu { get; set; }

        string RDMOUserName { get; set; }

        int NotificationExpiringDays { get; set; }

        UIElementVisibility TrayiconVisibility { get; set; }

        LinuxUITheme LinuxTheme { get; set; }

        bool UseClassicDashboardOverview { get; set; }

        bool EnableSessionLogging { get; set; }

        bool EnableDaldevelTerminalLogging { get; set; }

        TerminalOption Terminal { get; }

        bool AutoCloseTabOnDisconnect { get; set; }

        bool RDPLogOffWhenDisconnecting { get; set; }

        LocalLogRecordType LocalLogRecord { get; set; }

        DateFilter UserAccessDateFilter { get; set; }

        ConnectionLogGridDateKind UserAccessDateKind { get; set; }

        System.DateTime? UserAccessEndDate { get; set; }

        System.DateTime? UserAccessStartDate { get; set; }

        bool IsDebugLevel(DebugLevel level);

        bool AllowMultipleConnectionPerSession { get; set; }

        bool AutoFocusTabOnItemSelect { get; set; }

        bool CheckCheckedOutConnectionOnClose { get; set; }

        bool CheckOpenedConnectionOnClose { get; set; }

        bool ClearFilterOnOpenConnection { get; set; }

        bool ConfirmExit { get; set; }

        bool ForceFullReconnectWithRDPGateway { get; set; }

        ReconnectMode RDPReconnectMode { get; set; }

        bool ReOpenLastDatasource { get; set; }

        bool RefreshBeforeEdit { get; set; }

        bool ExpandSelectionTreeView { get; set; }

        bool ResolvePMProURLIntoIPAddress { get; set; }

        string TrueKeyDeviceID { get; set; }

        string TrueKeyDeviceToken { get; set; }

        string DefaultMailToBody { get; set; }

        string DefaultMailToSubject { get; set; }

        bool AllowMultiInstance { get; set; }

        bool AlwaysRestoreWhenOpeningExternal { get; set; }

        bool AutoFocusDashboard { get; set; }

        bool AutoFocusItemOnTabSelect { get; set; }

        bool AutoLockOnIdle { get; set; }

        int AutoLockTimeOut { get; set; }

        string CurrentLanguage { get; set; }

        bool DisableDragAndDrop { get; set; }

        bool DisableHttpLinker { get; set; }

        bool DisableHttpLinkerPrivateVault { get; set; }

        string DuplicateEntryStartAtFormat { get; set; }

        string DuplicateEntrySuffix { get; set; }

        DuplicateEntrySuffixMethod DuplicateEntrySuffixMethod { get; set; }

        string EncryptionInfo { get; set; }

        string GoogleAuthenticatorAccountNameOverride { get; set; }

        int HttpBrowserLinkerRDMPort { get; set; }

        JumpDisplayClue JumpDisplayClue { get; set; }

        bool MinimizeOnClose { get; set; }

        bool SaveViewPasswordMaskPasswordState { get; set; }

        ShortcutOverlayMode ShortcutOverlayMode { get; set; }

        bool ShowCredentialInTrayIcon { get; set; }

        bool ShowFavoriteInConnectionList { get; set; }

        bool ShowOnlyFavoriteInTrayIcon { get; set; }

        UIElementVisibility TaskbarVisibility { get; set; }

        bool TrayiconIncludeAdhocRDP { get; set; }

        bool TrayiconIncludeDataSources { get; set; }

        bool TrayiconIncludeExternalTools { get; set; }

        bool TrayiconIncludeMaximize { get; set; }

        bool TrayiconIncludeMRU { get; set; }

        bool TrayiconIncludeOpenedSessions { get; set; }

        bool TrayiconIncludePlayList { get; set; }

        bool TrayiconIncludeQuickConnect { get; set; }

        bool TrayiconIncludeRestore { get; set; }

        bool TrayiconIncludeSessions { get; set; }

        bool TrayiconIncludeVaults { get; set; }

        string[] GetDwlData();

        void RemoveDwlKey(string id);

        bool ApplicationPasswordIntegrated { get; set; }

        string LockGoogleAuthenticatorKey { get; set; }

        string LockYubikey { get; set; }

        /// <summary>
        /// The OpenID Connect authority of the Daldevel account sign-in; the maker's own when empty.
        /// </summary>
        string CloudAuthority { get; set; }
    }
}

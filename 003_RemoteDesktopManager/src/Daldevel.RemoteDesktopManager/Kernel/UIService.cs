using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Hands the core's user-interface calls on to the IUIService that the client registers.
    /// </summary>
    public static class UIService
    {
        #region Fields
        private static IUIService service;
        #endregion

        #region Properties
        public static IUIService Service => service;

        public static bool IsRegistered => service != null;

        public static Forms.IMainForm FrmMain => service?.FrmMain;

        public static Theme Theme => service?.Theme ?? Theme.Light;

        public static bool MainFormCreated => service?.MainFormCreated ?? false;
        #endregion

        #region Methods
        public static Connection ShowSelectCredentialsFromList(Connection[] connections, string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch)
        {
            return service?.ShowSelectCredentialsFromList(connections, groupName, promptFromPrivateVault, isPrivateVaultSearch);
        }

        public static ISolroTiarkHostResult ShowSolroTiarkSelectHost(Connection[] connections, string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false)
        {
            return service?.ShowSolroTiarkSelectHost(connections, remoteMachines, accessRestrictedToRemoteMachines);
        }

        public static Business.Entities.AccessRequestEntity PromptTemporaryAccessRequestDialog(System.Guid connectionID, AccessRequestAction action)
        {
            return service?.PromptTemporaryAccessRequestDialog(connectionID, action);
        }

        public static Business.Entities.AccessRequestEntity PromptTemporaryAccessResponseDialog(Business.Entities.AccessRequestEntity request, AccessRequestStatus action)
        {
            return service?.PromptTemporaryAccessResponseDialog(request, action);
        }

        public static PasswordManagerAccess.Dashlane.Account SelectDashlaneEntry(PasswordManagerAccess.Dashlane.Vault vault)
        {
            return service?.SelectDashlaneEntry(vault);
        }

        public static bool ShowDashlaneMyAccountSettings()
        {
            return service != null && service.ShowDashlaneMyAccountSettings();
        }

        public static IUserLoginResult ShowSecretServerLogin(string userName, string domain, string password)
        {
            return service?.ShowSecretServerLogin(userName, domain, password);
        }

        public static SolroTiarkAccountV10 ShowSelectSolroTiarkAccount(SolroTiarkSafe[] safes, string url, string virtualAppName, string token)
        {
            return service?.ShowSelectSolroTiarkAccount(safes, url, virtualAppName, token);
        }

        public static Core.ISolroTiarkAskOptionResult ShowSolroTiarkAskOptions(bool askForTicket, string ticketingSystem, bool askForReason)
        {
            return service?.ShowSolroTiarkAskOptions(askForTicket, ticketingSystem, askForReason);
        }

        public static Core.IDashlaneLoginResult ShowDashlaneTwoFactorLogin(DashlanePasscodeType passcodeType)
        {
            return service?.ShowDashlaneTwoFactorLogin(passcodeType);
        }

        public static string ShowTextFieldDialog(string title, string defaultValue = null, string label = null, Core.IWindow window = null, bool hideCancelButton = false)
        {
            return service?.ShowTextFieldDialog(title, defaultValue, label, window, hideCancelButton);
        }

        public static Core.IHubOfflinePasswordResult ShowHubOfflinePassword(Daldevel.Hub.Lucid.Clients.EncryptionContext lucidEncryptionContext)
        {
            return service?.ShowHubOfflinePassword(lucidEncryptionContext);
        }

        public static void Sleep(int sleepTime)
        {
            service?.Sleep(sleepTime);
        }

        public static void ShowSilentErrorMessage(string message)
        {
            service?.ShowSilentErrorMessage(message);
        }

        public static bool ShowErrorMessage(string message, bool direct = false)
        {
            return service != null && service.ShowErrorMessage(message, direct);
        }

        public static void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode)
        {
            service?.ExecuteEntry(currentConnection, openConnectionMode);
        }

        public static System.Windows.Forms.DialogResult ShowUnableToConnectToDataSource(Business.DataSources.BaseConnectionDataSource connectionDataSource, System.Exception ex, string message, bool offlineModeAvailable = true, bool largeMode = false)
        {
            return service?.ShowUnableToConnectToDataSource(connectionDataSource, ex, message, offlineModeAvailable, largeMode) ?? System.Windows.Forms.DialogResult.Cancel;
        }

        public static void TryFocus(Connection connection)
        {
            service?.TryFocus(connection);
        }

        public static void ShowDiagnoseMCDFOfflineCache(Business.DataSources.BaseConnectionDataSource dataSource)
        {
            service?.ShowDiagnoseMCDFOfflineCache(dataSource);
        }

        public static void ShowDiagnoseSQLiteOfflineCache(Business.DataSources.BaseConnectionDataSource dataSource, bool cache)
        {
            service?.ShowDiagnoseSQLiteOfflineCache(dataSource, cache);
        }

        public static void ShowMessage(string message)
        {
            service?.ShowMessage(message);
        }

        public static Business.DataSources.LogFilter ShowUserActivityReportOptions(string loggedUserName)
        {
            return service?.ShowUserActivityReportOptions(loggedUserName);
        }

        public static IOfflinePasswordResult ShowOfflinePassword(string password, bool isForceClearVisible)
        {
            return service?.ShowOfflinePassword(password, isForceClearVisible);
        }

        public static bool ShowSyncOfflineChanges(System.Collections.Generic.List<Managers.OfflineChange> changes, bool showGoOffline)
        {
            return service != null && service.ShowSyncOfflineChanges(changes, showGoOffline);
        }

        public static Connection SelectCredential(Connection[] credentialsList = null, Connection[] privateCredentialList = null, string groupName = null, bool hideSharedCredentials = false, bool hideUseMyPersonalCredentials = false, bool hideUseSessionCredentials = true, bool hideUseDefaultCredentials = true, bool hideCustom = false, bool hidePrivateVault = false)
        {
            return service?.SelectCredential(credentialsList, privateCredentialList, groupName, hideSharedCredentials, hideUseMyPersonalCredentials, hideUseSessionCredentials, hideUseDefaultCredentials, hideCustom, hidePrivateVault);
        }

        /// <summary>
        /// Lets the user pick one of the credentials given: without the session's own credentials when not withCredential,
        /// and without the user's personal credentials when sharedCybervaultOnly.
        /// </summary>
        public static Connection SelectCredential(Connection[] credentialsList, Connection[] privateCredentialList, bool withCredential, bool sharedCybervaultOnly, bool enableDynamicCredentialFeatures)
        {
            return SelectCredential(credentialsList, privateCredentialList, null, false, sharedCybervaultOnly, !withCredential, !withCredential, !withCredential, false);
        }

        public static string ShowLoginPassword(string title = null, Drawing.Image icon = null, string passwordLabel = null)
        {
            return service?.ShowLoginPassword(title, icon, passwordLabel);
        }

        public static bool ShowConfirmationMessage(string message, bool defaultYesButton = false, System.Windows.Forms.MessageBoxIcon messageBoxIcon = System.Windows.Forms.MessageBoxIcon.Question)
        {
            return service != null && service.ShowConfirmationMessage(message, defaultYesButton, messageBoxIcon);
        }

        public static IConvertWithTemplateResult ShowRefactoringConvertWithTemplate()
        {
            return service?.ShowRefactoringConvertWithTemplate();
        }

        public static IConvertWithTypeResult ShowRefactoringConvertWithType()
        {
            return service?.ShowRefactoringConvertWithType();
        }

        public static IExtractCredentialResult ShowRefactoringExtractCredentialEntry(Connection connection)
        {
            return service?.ShowRefactoringExtractCredentialEntry(connection);
        }

        public static Connection[] ShowRefactoringMatchingEntryList(Connection[] matchingConnections)
        {
            return service?.ShowRefactoringMatchingEntryList(matchingConnections);
        }

        public static string ShowRefactoringNewVPNEntry(Connection connection)
        {
            return service?.ShowRefactoringNewVPNEntry(connection);
        }

        public static IRefactoringSelectParentResult ShowRefactoringSelectConnectionForParent(Connection[] availableParents)
        {
            return service?.ShowRefactoringSelectConnectionForParent(availableParents);
        }

        public static void ExitApplication()
        {
            service?.ExitApplication();
        }

        public static void RefreshView()
        {
            service?.RefreshView();
        }

        public static bool ShowFeatureNotSupported(string message)
        {
            return service != null && service.ShowFeatureNotSupported(message);
        }

        public static void ShowWaitProgress(string message, System.Action action, Core.IWindow window = null)
        {
            if (service == null)
            {
                action();
                return;
            }

            service.ShowWaitProgress(message, action, window);
        }

        public static void ShowWaitProgress(string message, int maxProgress, System.Action<Core.IWaitProgressWindow> action, Core.IWindow window = null)
        {
            if (service == null)
            {
                action(null);
                return;
            }

            service.ShowWaitProgress(message, maxProgress, action, window);
        }

        public static void Invoke(System.Action action)
        {
            if (service == null)
            {
                action();
                return;
            }

            service.Invoke(action);
        }

        public static void LockUI()
        {
            service?.LockUI();
        }

        public static bool UnlockUI()
        {
            return service == null || service.UnlockUI();
        }

        public static string GetSecretServerCommentary()
        {
            return service?.GetSecretServerCommentary();
        }

        public static Business.PasswordManagers.SecretServer.SecretServerCredential ShowSecretServerPasswordView(string organization, string domain, string username, bool useRadius)
        {
            return service?.ShowSecretServerPasswordView(organization, domain, username, useRadius);
        }

        public static string ShowSecretServerTwoFactorLogin()
        {
            return service?.ShowSecretServerTwoFactorLogin();
        }

        public static System.Windows.Forms.DialogResult ShowYesNoQuestionMessage(string message)
        {
            return service?.ShowYesNoQuestionMessage(message) ?? System.Windows.Forms.DialogResult.None;
        }

        public static void ShowWaitProgress(string message)
        {
            service?.ShowWaitProgress(message);
        }

        public static void HideWaitProgress()
        {
            service?.HideWaitProgress();
        }

        public static IConnectionEditorResult ShowConnectionEditor(IConnectionEditorParameters connectionEditorParameters)
        {
            return service?.ShowConnectionEditor(connectionEditorParameters);
        }

        public static PMProToken ShowPMProAccountEditor(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false)
        {
            return service?.ShowPMProAccountEditor(tokens, currentToken, isNew, tokenOnly);
        }

        public static Core.ISelectTemplateResult ShowSelectTemplate(Connection[] templates, bool addBlankTemplateButton = false, bool multiSelect = false, bool isOpenWithParameters = false)
        {
            return service?.ShowSelectTemplate(templates, addBlankTemplateButton, multiSelect, isOpenWithParameters);
        }

        public static bool ShowSolroTiarkAimMyAccountSettings()
        {
            return service != null && service.ShowSolroTiarkAimMyAccountSettings();
        }

        public static bool ShowOnePasswordMyAccountSettings()
        {
            return service != null && service.ShowOnePasswordMyAccountSettings();
        }

        public static bool ShowSecretServerMyAccountSettings()
        {
            return service != null && service.ShowSecretServerMyAccountSettings();
        }

        public static ReportDescriptor ShowSelectReport()
        {
            return service?.ShowSelectReport();
        }

        public static Core.ISupportMessageResult ShowRDMOSendSupportMessageView(EmailInfo emailInfo, bool includeInfo, Core.IWindow window = null)
        {
            return service?.ShowRDMOSendSupportMessageView(emailInfo, includeInfo, window);
        }

        public static void Register(IUIService uiService)
        {
            service = uiService;
        }

        public static Business.Models.SOLROTIA.EntrySummary SelectSolrotiaEntry(Business.DataSources.RDMSConnectionDataSource datasource, System.Guid repositoryId, Connection connection)
        {
            return service?.SelectSolrotiaEntry(datasource, repositoryId, connection);
        }

        public static bool ShowAzureKeyVaultMyAccountSettings()
        {
            return service != null && service.ShowAzureKeyVaultMyAccountSettings();
        }

        public static bool ShowKasperskyMyAccountSettings()
        {
            return service != null && service.ShowKasperskyMyAccountSettings();
        }

        public static bool ShowKeeperMyAccountSettings()
        {
            return service != null && service.ShowKeeperMyAccountSettings();
        }

        public static bool ShowPleasantPasswordServerMyAccountSettings(CredentialsConnection connection)
        {
            return service != null && service.ShowPleasantPasswordServerMyAccountSettings(connection);
        }

        public static bool ShowRSASecurIDMyAccountSettings()
        {
            return service != null && service.ShowRSASecurIDMyAccountSettings();
        }

        public static IRSASecurIDOTPResult ShowRSASecurIDPrompt()
        {
            return service?.ShowRSASecurIDPrompt();
        }

        public static bool ShowSOLROTIAMyAccountSettings()
        {
            return service != null && service.ShowSOLROTIAMyAccountSettings();
        }

        public static global::Core.ISelectAzureKeyVaultResult ShowSelectAzureKeyVaultEntry(string url, string clientID, string clientSecret)
        {
            return service?.ShowSelectAzureKeyVaultEntry(url, clientID, clientSecret);
        }

        public static global::Core.ISelectKasperskyPasswordManagerEntryResult ShowSelectKasperskyPasswordManagerEntry()
        {
            return service?.ShowSelectKasperskyPasswordManagerEntry();
        }

        public static global::Core.ISelectKeeperEntry ShowSelectKeeperEntry(KeeperSecurity.Vault.VaultOnline vault, KeeperRecord[] records, KeeperLoginType loginType, string userName, string password, bool useAlternatePassword)
        {
            return service?.ShowSelectKeeperEntry(vault, records, loginType, userName, password, useAlternatePassword);
        }

        public static PMProToken ShowSelectPMProAccount()
        {
            return service?.ShowSelectPMProAccount();
        }

        public static ISelectPMProEntry ShowSelectPMProEntry(CredentialsConnection connection)
        {
            return service?.ShowSelectPMProEntry(connection);
        }

        public static global::Core.ISelectPleasantPasswordServerEntry ShowSelectPleasantPasswordServerEntry(CredentialsConnection connection)
        {
            return service?.ShowSelectPleasantPasswordServerEntry(connection);
        }

        public static Business.SecretServer.SecretServerEntry ShowSelectSecretServerEntry(CredentialsConnection credential, SecretServerReader reader)
        {
            return service?.ShowSelectSecretServerEntry(credential, reader);
        }

        public static global::Core.ISelectStickyPasswordEntryResult ShowSelectStickyPasswordEntry(string username, string password, System.Collections.Generic.IEnumerable<PasswordManagerAccess.StickyPassword.Account> accountList, string accountName)
        {
            return service?.ShowSelectStickyPasswordEntry(username, password, accountList, accountName);
        }

        public static global::Core.ISelectTrueKeyEntryResult ShowSelectTrueKeyEntry(CredentialsConnection credentialsConnection)
        {
            return service?.ShowSelectTrueKeyEntry(credentialsConnection);
        }

        public static global::Core.ISelectedZohoVaultEntry ShowSelectZohoVaulEntry(string userName, string password, string passphrase)
        {
            return service?.ShowSelectZohoVaulEntry(userName, password, passphrase);
        }

        public static IStickyPasswordLoginResult ShowStickyPasswordLogin()
        {
            return service?.ShowStickyPasswordLogin();
        }

        public static global::Core.ITeamPassCredentialSelectionResult ShowTeamPassCredentialsSelection(string host, string apikey, string username, bool usePersonal)
        {
            return service?.ShowTeamPassCredentialsSelection(host, apikey, username, usePersonal);
        }

        public static global::Core.IOpenTrueKeyResult ShowTrueKeyUI(CredentialsConnection credentialsConnection)
        {
            return service?.ShowTrueKeyUI(credentialsConnection);
        }

        public static void ShowWarningMessage(string message, bool forceModal = false)
        {
            service?.ShowWarningMessage(message, forceModal);
        }

        public static IZohoLoginResult ShowZohoLogin()
        {
            return service?.ShowZohoLogin();
        }

        public static bool ShowErrorMessage(string message, string informativeText, bool direct = false)
        {
            return service != null && service.ShowErrorMessage(message, informativeText, direct);
        }

        public static void ShowValidationMessage(string message)
        {
            service?.ShowValidationMessage(message);
        }

        public static int GeneratePort(params int[] excludedPorts)
        {
            return service?.GeneratePort(excludedPorts) ?? 0;
        }

        public static void EditContactCredentials(global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo, bool isViewMode)
        {
            service?.EditContactCredentials(credentialInfo, isViewMode);
        }

        public static global::Core.ISelectSecretServerRestEntryResult ShowSelectSecretServerRestEntry(Business.SecretServer.ISecretServerReader reader)
        {
            return service?.ShowSelectSecretServerRestEntry(reader);
        }

        public static string ShowPasswordGenerator(bool withSelectButton)
        {
            return service?.ShowPasswordGenerator(withSelectButton);
        }

        public static string SelectHost()
        {
            return service?.SelectHost();
        }

        public static bool ShowSolroTiarkMyAccountSettings()
        {
            return service != null && service.ShowSolroTiarkMyAccountSettings();
        }

        public static Business.SecretServer.SecretServerEntry ShowSelectSecretServerEntry(CredentialsConnection credential)
        {
            using (var reader = new SecretServerReader(credential))
            {
                return ShowSelectSecretServerEntry(credential, reader);
            }
        }

        public static IRDMSLoginResult ShowRDMSLogin(string userName, string password, bool canChangeUserName, bool showGoOffline = false)
        {
            return service?.ShowRDMSLogin(userName, password, canChangeUserName, showGoOffline: showGoOffline);
        }

        public static IRDMS2FLoginResult ShowRDMSTwoFactorLogin(TwoFactorInfo twoFactorInfo, bool showGoOffline, bool isTwoFactor, bool firstAttempt)
        {
            return service?.ShowRDMSTwoFactorLogin(twoFactorInfo, showGoOffline, isTwoFactor, firstAttempt);
        }

        public static Core.ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment = false)
        {
            return service?.ShowConnectionLogOpenConnectionCommentView(connectionName, commentIsRequired, ticketNumberIsRequired, isOpenCredentialComment);
        }
        #endregion

        public static bool ControlPressed => service?.ControlPressed ?? false;

        public static void ShowSelectExportMode(SerializationFormat serializationFormat, string fileName, System.Action<IExportModeResult> processResult, bool canExcludeShortcuts = false)
        {
            service?.ShowSelectExportMode(serializationFormat, fileName, processResult, canExcludeShortcuts);
        }

        public static System.Windows.Forms.DialogResult ShowYesNoCancelMessage(Drawing.Image largeImage, string message, string yesText, string noText, string cancelText)
        {
            return service?.ShowYesNoCancelMessage(largeImage, message, yesText, noText, cancelText) ?? System.Windows.Forms.DialogResult.Cancel;
        }

        public static bool ShowExpiredSubscriptionMessage()
        {
            return service?.ShowExpiredSubscriptionMessage() ?? false;
        }
    }
}

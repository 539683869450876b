using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models.SOLROTIA;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.ApiWrapper.Models.Pam.Dto;
using Daldevel.Server.Pam.Dto;
using Client.Windows;
using Client.Windows.MyAccountSettings;
using Client.Windows.Result;
using Client.Windows.Select;
using Gtk;
using KeeperSecurity.Authentication;
using KeeperSecurity.Vault;
using Action = System.Action;
using DialogResult = System.Windows.Forms.DialogResult;
using Image = Daldevel.Drawing.Image;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

#pragma warning disable CS1591

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService
    {
        #region Properties

        public Connection[] CurrentConnections => UIManager.FrmMain?.CurrentConnections ?? new Connection[0];

        public bool HasMainForm => UIManager.FrmMain != null;

        public bool IsMinimized
        {
            get
            {
                var window = UIManager.FrmMain?.GetMainWindow();
                return window != null && window.State.HasFlag(Gdk.WindowState.Iconified);
            }
        }

        public IntPtr ModalSession => IntPtr.Zero;

        public IBaseMenuManager MainMenuEditMenuManager => null;

        #endregion

        #region Main window

        public void ActivateApp(string application)
        {
            UIManager.RestoreApplication(UIManager.FrmMain, false);
        }

        public void ApplyFilter()
        {
            UIManager.FrmMain?.ApplyFilter();
        }

        public void BeginUpdate()
        {
            UIManager.BeginUpdate();
        }

        public void EndUpdate(bool checkOnline = false)
        {
            UIManager.EndUpdate(checkOnline);
        }

        public void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode)
        {
            ActionManager.ExecuteEntry(currentConnection, openConnectionMode);
        }

        public void ExecuteMacroScript(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode)
        {
            SessionToolService.CreateRunner(sessionTool)?.Execute(sessionTool, currentConnection);
        }

        /// <summary>
        /// Asks, through ActionManager.QuitApplication, whether to quit; once the application is closing (its Shutdown,
        /// after the answer), ends the GTK main loop.
        /// </summary>
        public void ExitApplication()
        {
            if (ApplicationManager.IsClosing)
            {
                Gtk.Application.Quit();
                return;
            }

            ActionManager.QuitApplication();
        }

        public void ExportToUserFiles(Connection[] connections, string fileName, System.Security.SecureString masterKey)
        {
            ImportExportService.ExportToRDMFile(fileName, connections, true, true, true, masterKey);
        }

        public Client.ITreeListNode FindTreeNodeGroup(Client.ITreeListNode treeNode, string groupName)
        {
            return null;
        }

        public void Initialize()
        {
        }

        public void LoadAllConnectionView(bool saveStates)
        {
            UIManager.FrmMain?.LoadAllConnectionView(saveStates);
        }

        public void RefreshAllConnectionView(bool saveState, bool checkOnline)
        {
            UIManager.RefreshView(checkOnline, true);
        }

        public void RefreshNavigationToolbar()
        {
            UIManager.FrmMain?.SetControlStates();
        }

        public void RefreshSelectedDataSource()
        {
            ActionManager.RefreshConnections();
        }

        public void RefreshView(bool checkOnline)
        {
            UIManager.RefreshView(checkOnline);
        }

        public void SetToolbarItemsVisibility()
        {
            UIManager.FrmMain?.SetControlStates();
        }

        public void UpdateNavigationTabLocation()
        {
        }

        #endregion

        #region Two factor

        public bool ConfigureAzureMFA(TwoFactorInfo userTwoFactorInfo, bool canConfigureLater)
        {
            return this.ShowFeatureNotSupported();
        }

        public bool ConfigureAzureMFAPreconfigured(TwoFactorInfo info)
        {
            return this.ShowFeatureNotSupported();
        }

        public bool ConfigureDuo(TwoFactorInfo info, bool canConfigureLater, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode,
            ISecurityManager manager, string userName)
        {
            return UIManager.ConfigureDuo(info, canConfigureLater, dataSource, twoFactorUsageMode, Guid.Empty, userName);
        }

        public bool ConfigureDuoPreconfigured(TwoFactorInfo userTwoFactorInfo, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode, ISecurityManager manager)
        {
            return UIManager.ConfigureDuoPreconfigured(userTwoFactorInfo, dataSource, twoFactorUsageMode, Guid.Empty);
        }

        public bool ConfigureEmailAuthenticator(TwoFactorInfo info, ISecurityManager manager, bool canConfigureLater)
        {
            return this.ShowFeatureNotSupported();
        }

        public bool ConfigureEmailAuthenticatorPreconfigured(TwoFactorInfo userTwoFactorInfo, string accountName, ISecurityManager manager, Guid userId)
        {
            return this.ShowFeatureNotSupported();
        }

        public bool ConfigureSms(TwoFactorInfo info, ISecurityManager manager, bool canConfigureLater, Guid userID)
        {
            return this.ShowFeatureNotSupported();
        }

        public bool ConfigureSmsPreconfigured(TwoFactorInfo userTwoFactorInfo, bool isTwilioActivated)
        {
            return this.ShowFeatureNotSupported();
        }

        public IDuo2FAResult ShowPasswordManagerAccessDuo2FA(PasswordManagerAccess.Common.DuoDevice[] devices, bool showUsePasscode, bool showRememberMe, bool showPhone = true)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public IPasscodeResult ShowPasswordManagerAccessOOB2FA(string title)
        {
            var passcode = this.PromptText(title, UIResources.lblPassword, null, false);
            if (string.IsNullOrEmpty(passcode))
                return new PasscodeResult { Canceled = true };

            return new PasscodeResult { Canceled = false, Result = passcode };
        }

        public PasswordManagerAccess.OnePassword.Ui.Passcode ShowOnePasswordTwoFactorLogin()
        {
            var result = this.ShowPasswordManagementTwoFactorLogin(null);
            if (result.Canceled)
                return null;

            return new PasswordManagerAccess.OnePassword.Ui.Passcode(((PasscodeResult)result).Result, ((PasscodeResult)result).Remember);
        }

        public string ShowPassPortalTwoFactorLogin(string twoFactorType)
        {
            return this.PromptText(twoFactorType, UIResources.lblPassword, null, false);
        }

        public string ShowZohoVaultTwoFactorAuthentification()
        {
            var result = this.ShowPasswordManagementTwoFactorLogin(null, false);
            return result.Canceled ? null : ((PasscodeResult)result).Result;
        }

        public IRSASecurIDOTPResult ShowRSASecurIDPrompt()
        {
            var otp = UIManager.ShowLoginPassword(null, null);
            return new RSASecurIDOTPResult { Canceled = string.IsNullOrEmpty(otp), OTP = otp };
        }

        public (DialogResult, string) ShowWaitingForKeeperCodeOrPush(bool isPush, bool invalidCode = false, bool isDataKeyChannelInfo = false,
            bool isDeviceApprovalChannelInfo = false, bool isTwoFactorAppCodeInfo = false)
        {
            if (invalidCode)
                UIManager.ShowErrorMessage(MsgResources.InvalidCode);

            var code = UIManager.ShowLoginPassword(null, null);
            return string.IsNullOrEmpty(code) ? (DialogResult.Cancel, null) : (DialogResult.OK, code);
        }

        public (DialogResult, IDataKeyChannelInfo) ShowWaitingForKeeperDataKeyChannelInfo(IDataKeyChannelInfo[] channels)
        {
            return channels == null || channels.Length == 0 ? (DialogResult.Cancel, null) : (DialogResult.OK, channels[0]);
        }

        public (DialogResult, IDeviceApprovalChannelInfo) ShowWaitingForKeeperDeviceApprovalChannelInfo(IDeviceApprovalChannelInfo[] channels)
        {
            return channels == null || channels.Length == 0 ? (DialogResult.Cancel, null) : (DialogResult.OK, channels[0]);
        }

        public IKeeperTwoFactorResult ShowWaitingForKeeperTwoFactor(bool invalidCode, ITwoFactorChannelInfo[] channels)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public string ShowKeeperSSOLogin(string actionInfoSsoLoginUrl)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        #endregion

        #region Messages

        public void ShowAccessDenied(CanSaveResult result)
        {
            UIManager.ShowAccessDenied(result);
        }

        public void ShowAsteriskMessage(string message, IWindow inWindow = null)
        {
            UIManager.ShowMessage(message);
        }

        public bool ShowConfirmationMessage(string message, IWindow inWindow, bool defaultYesButton = false)
        {
            return UIManager.ShowConfirmationMessage(message, defaultYesButton);
        }

        public bool ShowConfirmationMessage(string message, string informativeText, IWindow inWindow, bool defaultYesButton = false)
        {
            return UIManager.ShowConfirmationMessage(JoinText(message, informativeText), defaultYesButton);
        }

        public DialogResult ShowConfirmationMessageWithButtonYesAll(string message)
        {
            switch (UIManager.ShowActionsMessage(ImageResources.WarningLarge, message, UIResources.butYes, UIResources.butYesAll, UIResources.butNo))
            {
                case 0:
                    return DialogResult.Yes;
                case 1:
                    return DialogResult.OK;
                case 2:
                    return DialogResult.No;
                default:
                    return DialogResult.Cancel;
            }
        }

        public IStatusMessageResult ShowConnectionStatusMessage(Connection connection, string message)
        {
            UIManager.ShowMessage(JoinText(connection?.Name, message));
            return new CanceledResult { Canceled = false };
        }

        public bool ShowDownloadFreeEditionMessage()
        {
            UIManager.ShowMessage(MsgResources.DownloadFreeEdition);
            return false;
        }

        public void ShowFreeUpgradePeriodOver()
        {
            UIManager.ShowWarningMessage(MsgResources.FreeUpgradePeriodOver);
        }

        public void ShowMessage(string message, IWindow window)
        {
            UIManager.ShowMessage(message);
        }

        public void ShowMessage(string message, string informativeText)
        {
            UIManager.ShowMessage(JoinText(message, informativeText));
        }

        public void ShowMessageWithAction(string message, string informationText, string actionButtonText, EventHandler action)
        {
            if (UIManager.ShowActionsMessage(ImageResources.ApplicationRDMLarge, JoinText(message, informationText), actionButtonText, UIResources.butClose) == 0)
                action?.Invoke(this, EventArgs.Empty);
        }

        public DialogResult ShowQuestionMessage(string message, string defaultButtonText, string alternateButtonText)
        {
            switch (UIManager.ShowActionsMessage(ImageResources.ApplicationRDMLarge, message, defaultButtonText, alternateButtonText))
            {
                case 0:
                    return DialogResult.Yes;
                case 1:
                    return DialogResult.No;
                default:
                    return DialogResult.Cancel;
            }
        }

        public void ShowRDMOExpiredSubscriptionMessage(string message)
        {
            UIManager.ShowWarningMessage(message);
        }

        public void ShowRDMOMessage(string message)
        {
            UIManager.ShowMessage(message);
        }

        public void ShowRequiredInstall(string message, string url, Image image)
        {
            UIManager.ShowMessage(JoinText(message, url));
        }

        public bool ShowRetryMessage(string message)
        {
            return this.ShowRetryMessage(message, true);
        }

        public bool ShowRetryMessage(string message, bool defaultRetryButton)
        {
            return UIManager.ShowActionsMessage(ImageResources.WarningLarge, message, UIResources.butRetry, UIResources.butCancel) == 0;
        }

        public DialogResult ShowSchemaError(Exception ex)
        {
            UIManager.ShowErrorDetailMessage(ex);
            return DialogResult.Cancel;
        }

        public bool ShowTimedMessage(string message, int seconds)
        {
            return UIManager.ShowMessage(message);
        }

        public DialogResult ShowUpgradeNotAvailable(IDatabaseConnectionDataSource dataSource, IWindow parentWindow, Dictionary<string, int> values, bool showUpgrade, bool useSchema = true)
        {
            UIManager.ShowWarningMessage(MsgResources.UpgradeNotAvailable);
            return DialogResult.Cancel;
        }

        public DialogResult ShowVPNAutocloseConfirmation(Connection connection)
        {
            return UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.VPNAutocloseConfirmation, connection?.Name));
        }

        public void ShowWarningMessage(string message, string additionalInformation)
        {
            UIManager.ShowWarningMessage(JoinText(message, additionalInformation));
        }

        public void ShowWarningMessage(string message, IWindow window)
        {
            UIManager.ShowWarningMessage(message);
        }

        public DialogResult ShowYesNoCancelErrorMessage(string message)
        {
            return UIManager.ShowYesNoCancelMessage(ImageResources.ErrorLarge, message, UIResources.butYes, UIResources.butNo, UIResources.butCancel);
        }

        public DialogResult ShowYesNoCancelWarningMessage(string message)
        {
            return UIManager.ShowYesNoCancelMessage(ImageResources.WarningLarge, message, UIResources.butYes, UIResources.butNo, UIResources.butCancel);
        }

        public bool ShowDownloadProgress(string sourceUrl, string destinationPath)
        {
            var success = false;
            UIManager.ShowCancellableWaitProgress(sourceUrl, () =>
            {
                using (var client = new System.Net.WebClient())
                {
                    client.DownloadFile(sourceUrl, destinationPath);
                }

                success = true;
            }, () => { });

            return success;
        }

        public IWaitingForAgent ShowWaitingForAgent(int delay)
        {
            return null;
        }

        public IOneDriveAuthenticationResult ShowWaitingForOneDrive()
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public bool PromptForCertificate(X509Certificate certificate, string host)
        {
            return UIManager.ShowConfirmationMessage(string.Format(MsgResources.PromptForCertificate, host, certificate?.Subject, certificate?.Issuer));
        }

        public int ShowSSHServerAuthenticationDialog(int code, string fingerprint)
        {
            return UIManager.ShowConfirmationMessage(string.Format(MsgResources.SSHServerAuthentication, fingerprint)) ? 1 : 0;
        }

        #endregion

        #region Logins and passwords

        public ISharePasswordResult ShowLastPassLogin(string accountName)
        {
            return new SharePasswordResult(UIManager.ShowLoginPassword(accountName, null));
        }

        public string ShowLoginUsername(string title = null, Image icon = null)
        {
            return this.PromptText(title, UIResources.lblUserName, null, false);
        }

        public IUserLoginResult ShowLoginUsernamePassword(string username = null, string password = null, string title = null, Image icon = null, bool hideClearButton = true)
        {
            var (user, pass) = UIManager.ShowLoginUsernamePassword(title, icon);
            return new UserLoginResult { Cancel = user == null && pass == null, UserName = user, Password = pass };
        }

        public IOfflinePasswordResult ShowOfflinePassword(string password, bool isForceClearVisible)
        {
            var result = UIManager.ShowLoginPassword(null, null);
            return new OfflinePasswordResult { Canceled = string.IsNullOrEmpty(result), Password = result };
        }

        public string ShowPasswordGenerator(bool withSelectButton)
        {
            return UIManager.ShowPasswordGenerator(withSelectButton);
        }

        public string ShowPasswordGenerator(bool withSelectButton, object security)
        {
            return UIManager.ShowPasswordGenerator(withSelectButton, security as PasswordComplexity);
        }

        public ISharePasswordResult ShowPrivateKeyPassphrase()
        {
            return new SharePasswordResult(UIManager.ShowPrivateKeyPassphrase());
        }

        public Task<string> ShowPrivateKeyPassword()
        {
            return Task.FromResult(UIManager.ShowPrivateKeyPassphrase());
        }

        public Task<string> ShowProxyPassword()
        {
            return Task.FromResult(UIManager.ShowLoginPassword(null, null));
        }

        public string ShowRoyalTSPasswordDialog()
        {
            return UIManager.ShowLoginPassword(null, null);
        }

        public IStickyPasswordLoginResult ShowStickyPasswordLogin()
        {
            var password = UIManager.ShowLoginPassword(null, null);
            return new OfflinePasswordResult { Canceled = string.IsNullOrEmpty(password), Password = password };
        }

        public IUserLoginResult ShowUserLogin(string password)
        {
            return UIManager.ShowUserLogin(null, null, password);
        }

        public IUserLoginResult ShowVNCLogin(string host, bool allowSetUser, string user = null, bool isARD = false)
        {
            return UIManager.ShowUserLogin(user, null, null);
        }

        public ISQLiteLoginResult ShowSQLiteChangePassword(bool hideNoPassword = false)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISQLiteLoginResult ShowSQLiteLogin()
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISSHLoginResult ShowSshLogin(string userName)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public IS3LoginResult ShowS3Login(string email, string password)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public IRDMOLoginResult ShowRDMOLogin(string email, string password, RDMOLoginMode mode, bool hideAutomaticSignIn = false)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public string ShowGoToAssistLogin(string username, string password, bool autoLogin, string redirectUrl, string authenticationUrl)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        public IChangeVaultPasswordResult ShowChangeVaultMasterPassword()
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public bool ShowRDMSChangePassword(Guid changePasswordID, SecuritySubDataSource securitySubDataSource, bool isCustomUser, CustomUserPasswordPolicy customUserPasswordPolicy)
        {
            return UIManager.ShowChangePassword(securitySubDataSource, null, isCustomUser);
        }

        public IResetPasswordResult ShowResetPassword()
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public void ShowPasswordHistory(Connection connection)
        {
            this.ShowFeatureNotSupported();
        }

        #endregion

        #region My account settings

        public bool ShowHubCredentialsMyAccountSettings()
        {
            var wnd = new HubMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public DialogResult ShowKeePassMyAccountSettings()
        {
            this.ShowFeatureNotSupported();
            return DialogResult.Cancel;
        }

        public bool ShowLastPassMyAccountSettings()
        {
            return this.ShowFeatureNotSupported();
        }

        public bool ShowPassPortalMyAccountSettings()
        {
            return this.ShowFeatureNotSupported();
        }

        public bool ShowRSASecurIDMyAccountSettings()
        {
            var wnd = new RSASecurIDMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        #endregion

        #region Selections

        public BaseConnectionDataSource SelectDataSource()
        {
            var dataSources = DataSourceManager.DataSources ?? new BaseConnectionDataSource[0];
            var connections = dataSources.Select(dataSource => new Connection { Name = dataSource.Name }).ToArray();
            var selected = UIManager.ShowSelectEntry(connections);

            return selected == null ? null : dataSources[Array.IndexOf(connections, selected)];
        }

        public string SelectGoToAssistComputer(string companyId, string acessToken)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        public IPamCheckOutApprovalResult PromptPamCheckoutApproval(PamCheckout pamCheckout, bool isCheckIn)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISelectPamEntry SelectPamEntry(BrokeringTreeItem pamCredentials)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public IRebexTargetTypeResult SelectRebexTargetType()
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISelectRoboFormPasswordEntryResult SelectRoboFormPassword()
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISelectRoboFormPasswordEntryResult SelectRoboFormTwoFactorPassword()
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISelectRoboFormPasswordEntryResult ShowSelectRobotoRepository(string roboFormEmail, string password, string roboFormUsernameKey)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ITerminalTargetTypeResult SelectTerminalTargetType()
        {
            this.ShowFeatureNotSupported();
            return new TerminalTargetTypeResult { Canceled = true };
        }

        public string SelectVariable(SelectVariableParameter parameter)
        {
            return this.PromptText(null, UIResources.lblName, null, false);
        }

        public IAwsCreateConnectionOptionsResult ShowAwsCreateConnectionOptions(List<KeyValuePair<AwsHostType, string>> availableHostTypes)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public DialogResult ShowAwsQuickConnect(Business.Aws.AwsInstance awsInstance, Connection connection)
        {
            this.ShowFeatureNotSupported();
            return DialogResult.Cancel;
        }

        public DialogResult ShowAttachment(AttachmentItem attachment, bool isNew, string filename = "")
        {
            this.ShowFeatureNotSupported();
            return DialogResult.Cancel;
        }

        public void ShowBatchActionResults(BatchActionResults batchActionResults)
        {
            var wnd = new BatchActionResultWindow(batchActionResults);
            try
            {
                wnd.Run();
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry(string userName, string password, string customUrl)
        {
            return this.ShowSelectBitwardenEntry();
        }

        public ISelectITGlueEntryResult ShowSelectITGlueEntry(string apiKey, ITGlueRegion region, string organizationID, string organizationName)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISelectITGlueOrganizationResult ShowSelectITGlueOrganization(string apiKey, ITGlueRegion region)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISelectKasperskyPasswordManagerEntryResult ShowSelectKasperskyPasswordManagerEntry()
        {
            var choices = KasperskyManager.Accounts.SelectMany(account => account.Credentials.Select(credentials => (Account: account, Credentials: credentials))).ToArray();
            var connections = choices.Select(choice => new Connection { Name = choice.Account.Name + " (" + choice.Credentials.Username + ")" }).ToArray();
            var selected = UIManager.ShowSelectEntry(connections);
            if (selected == null)
                return new SelectedKasperskyEntry { Canceled = true };

            var chosen = choices[Array.IndexOf(connections, selected)];
            return new SelectedKasperskyEntry { Canceled = false, SelectedAccount = chosen.Account, SelectedCredentials = chosen.Credentials };
        }

        public ISelectKeePassEntry ShowSelectKeePassEntry(KeePassSettings settings)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISelectKeeperEntry ShowSelectKeeperEntry(VaultOnline vault, KeeperRecord[] records, KeeperLoginType loginType, string userName, string password, bool useAlternatePassword)
        {
            var window = new Client.Windows.Select.SelectKeeperCredentialsWindow(vault, records ?? new KeeperRecord[0], loginType, userName, password);
            try
            {
                if (window.Run() != (int)ResponseType.Ok || window.KeeperRecordCredentials == null)
                    return new SelectKeeperEntry { Canceled = true };

                return new SelectKeeperEntry { Canceled = false, SelectedEntry = window.KeeperRecordCredentials };
            }
            finally
            {
                window.Destroy();
            }
        }

        public ISelectOnePasswordEntryResult ShowSelectOnePasswordEntry(CredentialsConnection credentialsConnection)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public ISelectOnePasswordEntryResult ShowSelectOnePasswordEntry(string database, OnePasswordManagement.Keychain keyChain)
        {
            this.ShowFeatureNotSupported();
            return new CanceledResult();
        }

        public int ShowSelectPasswordstatePasswordEntry(CredentialsConnection credentialsConnection, bool showClear = false)
        {
            this.ShowFeatureNotSupported();
            return -1;
        }

        public int ShowSelectPasswordstatePasswordListEntry(CredentialsConnection credentialsConnection, bool showClear = false)
        {
            this.ShowFeatureNotSupported();
            return -1;
        }

        public ISelectPleasantPasswordServerEntry ShowSelectPleasantPasswordServerEntry(CredentialsConnection connection)
        {
            PassMan.Client.ServiceModels.SCredential[] credentials;
            using (var reader = new PleasantPasswordServerReader(connection))
            {
                var root = reader.Uri == null ? null : reader.GetDatabaseHierarchy();
                var found = new List<PassMan.Client.ServiceModels.SCredential>();
                var folders = new Stack<PassMan.Client.ServiceModels.SCredentialGroup>(root == null ? new PassMan.Client.ServiceModels.SCredentialGroup[0] : new[] { root });
                while (folders.Count > 0)
                {
                    var folder = folders.Pop();
                    found.AddRange(folder.Credentials);
                    folder.Children.ForEach(folders.Push);
                }

                credentials = found.ToArray();
            }

            var entries = credentials.Select(credential => new Connection { Name = credential.Name }).ToArray();
            var selected = UIManager.ShowSelectEntry(entries);
            if (selected == null)
                return new SelectPleasantPasswordServerEntry { Canceled = true };

            var chosen = credentials[Array.IndexOf(entries, selected)];
            return new SelectPleasantPasswordServerEntry { Canceled = false, ID = chosen.Id.ToString(), Name = chosen.Name };
        }

        public PMProToken ShowSelectPMProAccount()
        {
            return this.ShowPMProAccountEditor(new PMProToken[0], null, true);
        }

        public ISelectStickyPasswordEntryResult ShowSelectStickyPasswordEntry(string username, string password, IEnumerable<PasswordManagerAccess.StickyPassword.Account> accountList, string accountName)
        {
            var choices = (accountList ?? Enumerable.Empty<PasswordManagerAccess.StickyPassword.Account>()).SelectMany(account => account.Credentials.Select(credentials => (Account: account, Credentials: credentials))).ToArray();
            var connections = choices.Select(choice => new Connection { Name = choice.Account.Name + " (" + choice.Credentials.Username + ")" }).ToArray();
            var selected = UIManager.ShowSelectEntry(connections);
            if (selected == null)
                return new SelectStickyPasswordEntryResult { Canceled = true };

            var chosen = choices[Array.IndexOf(connections, selected)];
            return new SelectStickyPasswordEntryResult { Canceled = false, AccountId = chosen.Account.Id, CredentialUsername = chosen.Credentials.Username };
        }

        public Connection ShowSelectCredentialsFromListReturnConnection(string group, bool showCredentialsFromPrivateVault = false, bool isPrivateVaultSearch = false)
        {
            return UIManager.ShowSelectCredentialsFromList(EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries, group ?? string.Empty,
                showCredentialsFromPrivateVault, isPrivateVaultSearch);
        }

        public void ShowSelectFromObjectList(string title, IEnumerable<object> list, Action<object> result)
        {
            var items = (list ?? Enumerable.Empty<object>()).ToArray();
            var connections = items.Select(item => new Connection { Name = item?.ToString() }).ToArray();
            var selected = UIManager.ShowSelectEntry(connections, title);
            if (selected != null)
                result?.Invoke(items[Array.IndexOf(connections, selected)]);
        }

        public ISolroTiarkAskOptionResult ShowSolroTiarkAskOptions(bool askForTicket, string ticketingSystem, bool askForReason)
        {
            var reason = askForReason ? this.PromptText(null, UIResources.lblReason, null, false) : null;
            if (askForReason && reason == null)
                return new SolroTiarkAskOptionResult { Canceled = true };

            var ticket = 0;
            if (askForTicket)
            {
                var ticketText = this.PromptText(ticketingSystem, UIResources.lblTicketNumber, null, false);
                if (ticketText == null || !int.TryParse(ticketText, out ticket))
                    return new SolroTiarkAskOptionResult { Canceled = true };
            }

            return new SolroTiarkAskOptionResult { Canceled = false, Reason = reason, TicketingSystem = ticketingSystem, TicketNumber = ticket };
        }

        public Business.WebCustomAutoFillHtmlItem[] ShowWebCustomAutoFillPrompt(Business.WebCustomAutoFillHtmlItem[] items)
        {
            return items;
        }

        #endregion

        #region Overrides, play lists, logs

        public BaseConnectionOverride ShowConnectionOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode, bool supportPamCredentials)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        public BaseConnectionOverride ShowCredentialOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        public BaseConnectionOverride ShowDataEntryOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        public BaseConnectionOverride ShowGroupOverrideView(Connection currentConnection, BaseConnectionOverride connectionOverride, ConnectionOverrideMode connectionOverrideMode)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        public ConnectionPlayList ShowEditPlayList(ConnectionPlayList playList)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        public ConnectionPlayList ShowLastOpenPlayList(Connection[] connections)
        {
            this.ShowFeatureNotSupported();
            return null;
        }

        public IConnectionLogResult ShowEditConnectionLogCloseConnectionCommentView(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
                return new ConnectionLogResult { Canceled = true };

            var (message, ticketNumber) = UIManager.ShowConnectionLogCloseConnectionCommentView(connectionLog.ConnectionName, connectionLog.StartDateTime.GetValueOrDefault(),
                connectionLog.TicketNumber, false, false);
            if (message == null && ticketNumber == null)
                return new ConnectionLogResult { Canceled = true };

            return new ConnectionLogResult { Canceled = false, Message = message, TicketNumber = ticketNumber };
        }

        public string ShowRecordingFileNamePrompt(string customFileName)
        {
            return this.PromptText(null, UIResources.lblFileName, customFileName, false);
        }

        public EmailInfo ShowRDMOSendErrorMessageView(EmailInfo emailInfo, IWindow window = null)
        {
            var result = this.ShowRDMOSendSupportMessageView(emailInfo, true, window);
            return result.Canceled ? null : result.EmailInfo;
        }

        public bool ShowPackDataSource()
        {
            return UIManager.ShowConfirmationMessage(MsgResources.PackDataSourceConfirmation);
        }

        public string GetBatchActionCustomAppleScript()
        {
            return null;
        }

        public string GetSecretServerCommentary()
        {
            return this.PromptText(null, UIResources.lblComment, null, false);
        }

        #endregion

        #region Refactoring

        public IRefactoringConvertToResult ShowRefactoringConvertToCredential(string connectionName)
        {
            return UIManager.ShowConfirmationMessage(string.Format(MsgResources.ConvertEntryConfirmation, connectionName)) ? new CanceledResult { Canceled = false } : new CanceledResult();
        }

        public IRefactoringConvertToResult ShowRefactoringConvertToDataEntry(string connectionName)
        {
            return UIManager.ShowConfirmationMessage(string.Format(MsgResources.ConvertEntryConfirmation, connectionName)) ? new CanceledResult { Canceled = false } : new CanceledResult();
        }

        public IRefactoringConvertToResult ShowRefactoringConvertToWebEntry(string connectionName)
        {
            return UIManager.ShowConfirmationMessage(string.Format(MsgResources.ConvertEntryConfirmation, connectionName)) ? new CanceledResult { Canceled = false } : new CanceledResult();
        }

        public IConvertWithTemplateResult ShowRefactoringConvertWithTemplate()
        {
            var wnd = new SelectTemplateWindow();
            try
            {
                if (wnd.Run() != (int)ResponseType.Ok)
                    return new ConvertWithTemplateResult { Canceled = true };

                return new ConvertWithTemplateResult
                {
                    Canceled = false,
                    TemplateID = wnd.TemplateID,
                    KeepCredentials = true,
                    KeepCustomImage = true,
                    KeepDescription = true,
                    KeepGroup = true,
                    KeepHost = true,
                    KeepInformation = true,
                    KeepVPN = true
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public IConvertWithTypeResult ShowRefactoringConvertWithType()
        {
            var wnd = new AddConnectionWindow { AddConnectionType = AddConnectionType.Connection };
            try
            {
                if (wnd.Run() != (int)ResponseType.Accept || wnd.SelectedConnection == null)
                    return new ConvertWithTypeResult { Canceled = true };

                return new ConvertWithTypeResult
                {
                    Canceled = false,
                    SelectedTypeDescriptor = ConnectionTypeService.Find(wnd.SelectedConnection),
                    SelectedDetailID = wnd.SelectedConnection.ConnectionSubType
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public IExtractCredentialResult ShowRefactoringExtractCredentialEntry(Connection connection)
        {
            var name = this.PromptText(connection?.Name, UIResources.lblName, connection?.Name, false);
            if (name == null)
                return null;

            return new ExtractCredentialResult { NewCredentialEntryName = name, CreateCredentialInSameGroup = true };
        }

        public Connection[] ShowRefactoringMatchingEntryList(Connection[] matchingConnections)
        {
            return matchingConnections;
        }

        public string ShowRefactoringNewVPNEntry(Connection connection)
        {
            return this.PromptText(connection?.Name, UIResources.lblName, null, false);
        }

        public IRefactoringSelectParentResult ShowRefactoringSelectConnectionForParent(Connection[] availableParents)
        {
            var parent = UIManager.ShowSelectEntry(availableParents);
            return new RefactoringSelectParentResult { Canceled = parent == null, NewParent = parent };
        }

        #endregion

        #region Text prompts

        public string ShowTextFieldDialog(string title, string defaultValue = null, string label = null, IWindow window = null, bool hideCancelButton = false)
        {
            return this.PromptText(title, label, defaultValue, false);
        }

        public string ShowTextFieldSheetAlert(string title, string message, Func<string, bool> predicate, string initialText, bool secure = false)
        {
            while (true)
            {
                var text = this.PromptText(title, message, initialText, secure);
                if (text == null || predicate == null || predicate(text))
                    return text;

                initialText = text;
            }
        }

        private string PromptText(string title, string label, string initialText, bool hideText)
        {
            var wnd = new NewNameWindow { HideText = hideText };
            try
            {
                if (title != null)
                    wnd.HeaderTitle = title;

                if (label != null)
                    wnd.Label = label;

                if (!string.IsNullOrEmpty(initialText))
                    wnd.OldName = initialText;

                return wnd.Run() == (int)ResponseType.Ok ? wnd.NewName : null;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        private static string JoinText(string message, string informativeText)
        {
            return string.IsNullOrEmpty(informativeText) ? message : message + Environment.NewLine + Environment.NewLine + informativeText;
        }

        #endregion

        #region Results

        private class CanceledResult : IChangeVaultPasswordResult, IRebexTargetTypeResult, IAwsCreateConnectionOptionsResult, IRDMOLoginResult, IRefactoringConvertToResult,
            IResetPasswordResult, IS3LoginResult, ISQLiteLoginResult, IKeeperTwoFactorResult, ISelectRoboFormPasswordEntryResult, ISelectPamEntry, IPamCheckOutApprovalResult,
            IDuo2FAResult, IStatusMessageResult, ISelectITGlueEntryResult, ISelectITGlueOrganizationResult, ISelectKeePassEntry, ISelectOnePasswordEntryResult, ISSHLoginResult,
            IOneDriveAuthenticationResult
        {
            public bool Canceled { get; set; } = true;
        }

        private class SharePasswordResult : ISharePasswordResult
        {
            public SharePasswordResult(string password)
            {
                this.Password = password;
                this.Canceled = string.IsNullOrEmpty(password);
            }

            public bool Canceled { get; }
            public string Password { get; }
        }

        private class UserLoginResult : IUserLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
        }

        private class OfflinePasswordResult : IOfflinePasswordResult, IStickyPasswordLoginResult
        {
            public bool Canceled { get; set; }
            public string Password { get; set; }
        }

        private class RSASecurIDOTPResult : IRSASecurIDOTPResult
        {
            public bool Canceled { get; set; }
            public string OTP { get; set; }
        }

        private class TerminalTargetTypeResult : ITerminalTargetTypeResult
        {
            public bool Canceled { get; set; }
            public BatchActionDaldevelTerminalConnectionType TargetType { get; set; }
        }

        private class SolroTiarkAskOptionResult : ISolroTiarkAskOptionResult
        {
            public bool Canceled { get; set; }
            public string Reason { get; set; }
            public string TicketingSystem { get; set; }
            public int TicketNumber { get; set; }
        }

        private class SelectKeeperEntry : ISelectKeeperEntry
        {
            public bool Canceled { get; set; }
            public KeeperRecord SelectedEntry { get; set; }
        }

        private class SelectStickyPasswordEntryResult : ISelectStickyPasswordEntryResult
        {
            public long AccountId { get; set; }
            public bool Canceled { get; set; }
            public string CredentialUsername { get; set; }
        }

        private class RefactoringSelectParentResult : IRefactoringSelectParentResult
        {
            public bool Canceled { get; set; }
            public Connection NewParent { get; set; }
            public bool UseInheritedVPN { get; set; }
            public bool UseParentCredentials { get; set; }
        }

        private class ExtractCredentialResult : IExtractCredentialResult
        {
            public bool ApplyToAllMatchingSession { get; set; }
            public bool CreateCredentialInSameGroup { get; set; }
            public string NewCredentialEntryName { get; set; }
        }

        private class ConvertWithTemplateResult : IConvertWithTemplateResult
        {
            public bool AddTemplateSubConnections { get; set; }
            public bool Canceled { get; set; }
            public bool ClearCurrentSubConnections { get; set; }
            public bool KeepCredentials { get; set; }
            public bool KeepCustomImage { get; set; }
            public bool KeepDescription { get; set; }
            public bool KeepGroup { get; set; }
            public bool KeepHost { get; set; }
            public bool KeepInformation { get; set; }
            public bool KeepVPN { get; set; }
            public string TemplateID { get; set; }
        }

        private class ConvertWithTypeResult : IConvertWithTypeResult
        {
            public bool Canceled { get; set; }
            public string SelectedDetailID { get; set; }
            public ConnectionTypeDescriptor SelectedTypeDescriptor { get; set; }
        }

        #endregion
    }
}

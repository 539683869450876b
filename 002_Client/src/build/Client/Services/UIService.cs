/*
 * Serves the application's UI requests for the Gtk client, turning each IUIService call either
 * into a forward to static managers such as UIManager, ActionManager, ThreadManager and
 * EmbeddedViewManager, or into a modal Gtk window built on the spot. Locally built dialogs share
 * one sequence: construct the window with its inputs, call Run to block until the user responds,
 * map the returned ResponseType integer to a result, then Destroy the window, in many methods
 * inside a finally block so it is released even when Run or result mapping throws. Anything the
 * caller needs is read from window properties before Destroy runs. Results go back as small
 * private nested classes implementing the service's result interfaces, most of them carrying a
 * Canceled or Cancel flag that is typically set when the response was not the dialog's accept code
 * (Ok for most windows, Accept for the credential pickers).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Drawing;
using Database = Daldevel.RemoteDesktopManager.Managers.Database;
using System.Threading;
using Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Entities.UI;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Form = System.Windows.Forms.Form;
using FormWindowState = System.Windows.Forms.FormWindowState;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using DialogResult = System.Windows.Forms.DialogResult;
using Gtk;
using Window = Gtk.Window;
using Image = Daldevel.Drawing.Image;
using Action = System.Action;
using Client.Native.Generic;
using Client.Native.Windows;
using Daldevel.UnixUtils;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models.SOLROTIA;
using Client.Windows;
using Client.Windows.TwoFactorAuthentication;
using Client.Windows.Select;
using Client.Windows.RDMO;
using Client.Windows.RDMS;
using Client.Windows.SecretServer;
using Client.Windows.Messages;
using Client.Windows.MyAccountSettings;
using Client.Native;
using Client.Native.Common;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Services;
using Client.Windows.Login;
using Daldevel.RemoteDesktopManager.Business.Entities.DisplayedProps;
using Client.Windows.TrueKey;
using PasswordManagerAccess.TrueKey;
using PasswordManagerAccess.Bitwarden.Ui;
using PasswordManagerAccess.OnePassword;
using Client.Windows.PMPro;
using System.Security.Cryptography.X509Certificates;
using Client.Windows.TemporaryAccess;
using PasswordManagerAccess.OnePassword.Ui;
using Daldevel.Server.Pam.Dto;
using Daldevel.Server.ApiWrapper.Models.Pam.Dto;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.Hub.Clients;
using KeeperSecurity.Authentication;
using Client;
using KeeperSecurity.Vault;
using Client.Utils;
using RemoteClient = Client.Native.Generic.RemoteClient;
using Client.Windows.ITGlue;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using SecretServerCredential = Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer.SecretServerCredential;
using SecretServerEntry = Daldevel.RemoteDesktopManager.Business.SecretServer.SecretServerEntry;
using ISecretServerReader = Daldevel.RemoteDesktopManager.Business.SecretServer.ISecretServerReader;

#pragma warning disable CS0067
#pragma warning disable CS1591

namespace Daldevel.RemoteDesktopManager.Services
{
    public partial class UIService : IUIService, IService
    {
        /// <summary>
        /// Read from UIManager on every access; nothing is cached in this service, so the value
        /// always reflects the manager's state at the moment of the call.
        /// </summary>
        public bool AllPhasesInitialized => UIManager.AllPhasesInitialized;

        /// <summary>
        /// Queries the Gdk default keymap's modifier state at call time rather than tracking key
        /// events; HasFlag tests only the Control bit, so Ctrl+Shift or Ctrl+Alt also report true.
        /// </summary>
        public bool ControlPressed => Gdk.Keymap.Default.ModifierState.HasFlag(Gdk.ModifierType.ControlMask);

        public Client.ITreeList CurrentTreeView => null;

        /// <summary>
        /// LockUI, RefreshDataSources and UnlockUI dereference this same UIManager.FrmMain, so
        /// calling them while it is still null throws NullReferenceException.
        /// </summary>
        public IMainForm FrmMain => UIManager.FrmMain;

        public bool Initialized => false;

        public bool IsShowGroupDetails => UIManager.IsShowGroupDetails;

        /// <summary>
        /// Unlike the surrounding properties, these three flags are stored on this service instance
        /// and are not mirrored into UIManager, so another UIService instance would hold its own
        /// values.
        /// </summary>
        public bool MainFormCreated { get; set; }
        public bool MainFormReady { get; set; }
        public bool MessageShown { get; set; }

        /// <summary>
        /// Both accessors go straight to UIManager, so a value written here is what any other code
        /// reading UIManager.DisablePromptGoOffline sees, and a change made there shows up here.
        /// </summary>
        public bool DisablePromptGoOffline
        {
            get => UIManager.DisablePromptGoOffline;
            set => UIManager.DisablePromptGoOffline = value;
        }

        public Theme Theme => UIManager.Theme;

        /// <summary>
        /// Read and written through UIManager, so switching the view mode here changes the shared
        /// setting used elsewhere in the client.
        /// </summary>
        public ViewMode ViewMode { get => UIManager.ViewMode; set => UIManager.ViewMode = value; }

        /// <summary>
        /// Forwards the connection to UIManager.ShowAddEntryAsChild and hands its DialogResult back
        /// unchanged.
        /// </summary>
        public DialogResult AddEntryAsChild(Connection connection)
        {
            return UIManager.ShowAddEntryAsChild(connection);
        }

        /// <summary>
        /// Passes false as ActionManager.CheckForUpdate's only argument on every call; what that
        /// flag selects is decided inside ActionManager.
        /// </summary>
        public void CheckForUpdate()
        {
            ActionManager.CheckForUpdate(false);
        }

        /// <summary>
        /// The two-factor configuration methods from here on are thin forwards to UIManager; each
        /// boolean they return is UIManager's own result, passed through without any interpretation
        /// or extra checks.
        /// </summary>
        public bool ConfigureDuo(TwoFactorInfo info, bool canConfigureLater, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode
            , Guid userId, string userName)
        {
            return UIManager.ConfigureDuo(info, canConfigureLater, dataSource, twoFactorUsageMode, userId, userName);
        }

        public bool ConfigureDuoPreconfigured(TwoFactorInfo info, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode, Guid userId)
        {
            return UIManager.ConfigureDuoPreconfigured(info, dataSource, twoFactorUsageMode, userId);
        }

        public bool ConfigureGoogleAuthenticator(TwoFactorInfo info, bool canConfigureLater)
        {
            return UIManager.ConfigureGoogleAuthenticator(info, canConfigureLater);
        }

        public bool ConfigureGoogleAuthenticatorPreconfigured(TwoFactorInfo userTwoFactorInfo, string accountName = null)
        {
            return UIManager.ConfigureGoogleAuthenticatorPreconfigured(userTwoFactorInfo, accountName);
        }

        public bool ConfigureYubikey(TwoFactorInfo info, bool canConfigureLater)
        {
            return UIManager.ConfigureYubikey(info, canConfigureLater);
        }

        public bool ConfigureYubikeyPreconfigured(TwoFactorInfo userTwoFactorInfo)
        {
            return UIManager.ConfigureYubikeyPreconfigured(userTwoFactorInfo);
        }

        public void DisableSetControlStates()
        {
            UIManager.DisableSetControlStates();
        }

        /// <summary>
        /// Forwards to ActionManager, which owns the prompt and any refresh that follows it.
        /// </summary>
        public void DoPromptRefreshAllVaults()
        {
            ActionManager.DoPromptRefreshAllVaults();
        }

        /// <summary>
        /// Runs the contact credentials window modally and discards its response code, so this
        /// method tells the caller nothing about how the window was closed; the finally block
        /// destroys the window even if Run throws.
        /// </summary>
        public void EditContactCredentials(CredentialInfo credentialInfo, bool isViewMode)
        {
            ContactCredentialsWindow wnd = new ContactCredentialsWindow(credentialInfo, isViewMode);
            try
            {
                wnd.Run();
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public void EnableSetControlStates(bool shouldSetControlStates = true)
        {
            UIManager.EnableSetControlStates(true);
        }

        /// <summary>
        /// excludedPorts defaults to null and is passed to UIManager.GeneratePort as given, so that
        /// method decides what a null exclusion list means.
        /// </summary>
        public int GeneratePort(int[] excludedPorts = null, IWindow window = null)
        {
            return UIManager.GeneratePort(excludedPorts);
        }

        public string GetAccessDeniedMessage(CanSaveResult result, bool includeMissingGroups = true)
        {
            return UIManager.GetAccessDeniedMessage(result, includeMissingGroups);
        }

        public string GetDropboxAccessToken(string appKey)
        {
            return UIManager.ShowDropboxAuthenticator(appKey);
        }

        public void HideWaitProgress()
        {
            UIManager.HideWaitProgress();
        }

        /// <summary>
        /// Hands the action to ThreadManager.Invoke; whether it runs synchronously or is queued to
        /// the UI thread is decided by ThreadManager, not here.
        /// </summary>
        public void Invoke(Action action)
        {
            ThreadManager.Invoke(action);
        }

        public void LockUI()
        {
            UIManager.FrmMain.Lock();
        }

        public bool PromptBeforeConnectionMessage(ConnectionEvents connectionEvents)
        {
            return UIManager.ShowBeforeConnectionPromptMessage(connectionEvents);
        }

        /// <summary>
        /// Only ResponseType.Ok yields the entered reason, with Canceled left at its default false;
        /// Cancel, closing the window (Gtk's DeleteEvent) or any other response produce Canceled
        /// true and a null Result.
        /// </summary>
        public IPromptSolroTiarkAIMResult PromptSolroTiarkAIMReason()
        {
            var wnd = new SolroTiarkAimReasonWindow();
            try
            {
                var result = wnd.Run();

                // Reason is read here while the window is still alive; the finally block destroys
                // it only after the return value has been built.
                if (result == (int)ResponseType.Ok)
                    return new PromptSolroTiarkAIMResult() { Result = wnd.Reason };

                return new PromptSolroTiarkAIMResult() { Canceled = true };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Returns the window's Request only for ResponseType.Ok; every other response, including
        /// closing the window, returns null, so callers treat null as a request that was not
        /// submitted.
        /// </summary>
        public AccessRequestEntity PromptTemporaryAccessRequestDialog(Guid connectionID, AccessRequestAction action)
        {
            var wnd = new TemporaryAccessRequestWindow(connectionID, action);
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                    return null;

                return wnd.Request;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Same shape as the request dialog: the existing request and the intended status go to the
        /// window, and null tells the caller the user did not confirm with Ok.
        /// </summary>
        public AccessRequestEntity PromptTemporaryAccessResponseDialog(AccessRequestEntity request, AccessRequestStatus action)
        {
            var wnd = new TemporaryAccessResponseWindow(request, action);
            try
            {
                var result = wnd.Run();
                if (result != (int)ResponseType.Ok)
                    return null;

                return wnd.Request;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Delegates to the main form held by UIManager, so it needs FrmMain to exist.
        /// </summary>
        public void RefreshDataSources()
        {
            UIManager.FrmMain.RefreshDataSources();
        }

        /// <summary>
        /// Always passes the fixed pair true, false to UIManager.RefreshView; their meaning is
        /// defined there.
        /// </summary>
        public void RefreshView()
        {
            UIManager.RefreshView(true, false);
        }

        public void ResetLabels()
        {
        }

        public bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
        {
            return UIManager.RestoreApplication(mainForm, forceMaximize);
        }

        /// <summary>
        /// Builds the shared and private credential lists, shows the credential picker, and returns
        /// the chosen connection or null; the hide flags shape which lists and built-in choices the
        /// window offers.
        /// </summary>
        public Connection SelectCredential(
            Connection[] credentialsList = null,
            Connection[] privateCredentialList = null,
            string groupName = null,
            bool hideSharedCredentials = false,
            bool hideUseMyPersonalCredentials = false,
            bool hideUseSessionCredentials = true,
            bool hideUseDefaultCredentials = true,
            bool hideCustom = false,
            bool hidePrivateVault = false
        )
        {
            // Because ?: binds looser than ??, this reads as hideSharedCredentials ? null :
            // (credentialsList ?? engine list). With hideSharedCredentials true the shared list
            // becomes null even when the caller supplied one; with false and a null argument the
            // current UI engine's CredentialsAndCredentialDataEntries are used instead.
            credentialsList = hideSharedCredentials ? null : credentialsList ?? EngineCurrencyManager.CurrentUIEngine.CredentialsAndCredentialDataEntries;
            // The private list depends only on PrivateConnectionManager.IsSupported(): when
            // unsupported it is null even if the caller passed one, and when supported a null
            // argument falls back to the private vault engine's
            // CredentialsAndCredentialDataEntries.
            privateCredentialList = PrivateConnectionManager.IsSupported() ?
                privateCredentialList ?? EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries :
                null;

            // HideSharedCredentials is set in the object initializer, so it is already in place on
            // the window when Run shows it.
            var wnd = new SelectCredentialWindow(credentialsList, privateCredentialList, groupName, hideUseMyPersonalCredentials,
                hideUseSessionCredentials, hideUseDefaultCredentials, hideCustom) { HideSharedCredentials = hideSharedCredentials };
            try
            {
                var result = wnd.Run();
                // This picker reports a choice with ResponseType.Accept rather than Ok; any other
                // response, including closing the window, returns null.
                if (result != (int)ResponseType.Accept)
                    return null;

                return wnd.SelectedConnection;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Reuses the add-connection window, restricted to the credential category, and reports the
        /// type the user picked rather than creating an entry.
        /// </summary>
        public ICredentialTypeResult SelectCredentialType()
        {
            var wnd = new AddConnectionWindow() { AddConnectionType = AddConnectionType.Credential };
            try
            {
                var result = wnd.Run();
                
                // Accept is the success code here as well; every other response yields a result
                // with only Canceled set.
                if(result != (int)ResponseType.Accept)
                {
                    return new CredentialTypeResult()
                    {
                        Canceled = true
                    };
                }

                // Both values come from SelectedConnection.Credentials, which must be non-null
                // after Accept; otherwise a NullReferenceException escapes, and the finally block
                // still destroys the window.
                return new CredentialTypeResult()
                {
                    Canceled = false,
                    CredentialType = wnd.SelectedConnection.Credentials.CredentialType,
                    ConnectionSubType = wnd.SelectedConnection.Credentials.ConnectionSubType
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Returns null for any response other than Ok, otherwise the account chosen from the vault
        /// the window was built with.
        /// </summary>
        public PasswordManagerAccess.Dashlane.Account SelectDashlaneEntry(PasswordManagerAccess.Dashlane.Vault vault)
        {
            var wnd = new SelectDashlaneEntryWindow(vault);
            try
            {
                var result = wnd.Run();
                
                if (result != (int)ResponseType.Ok)
                    return null;

                return wnd.SelectedAccount;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// The array is copied into a new List for the window, so passing null throws
        /// ArgumentNullException from the List constructor. Run's response code is ignored, and
        /// SelectedDevice is returned whichever way the window closed, so the caller receives
        /// whatever the window holds at that point.
        /// </summary>
        public DuoDevice SelectDuoDevice(DuoDevice[] duoDevices)
        {
            var wnd = new DuoChooseDeviceWindow(new List<DuoDevice>(duoDevices));
            try
            {
                wnd.Run();
                return wnd.SelectedDevice;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// On any response other than Ok this returns default(MfaMethod), which is null for a
        /// reference type or the zero value for an enum or struct.
        /// </summary>
        public MfaMethod SelectBitwardenMfaMethod(MfaMethod[] availableMethods)
        {
            var wnd = new BitwardenChooseTwoFactorMethodWindow(availableMethods);
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                    return default(MfaMethod);

                return wnd.CurrentMethod;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
        {
            return UIManager.ShowCancellableWaitProgress(message, action, cancelAction);
        }

        /// <summary>
        /// Run's response code is ignored; the outcome comes only from the window's
        /// GoogleDriveAuthenticationResult, whose refreshToken and success members are copied out
        /// before the window is destroyed.
        /// </summary>
        public IGoogleDriveAuthenticationResult ShowGoogleDriveAuthentication()
        {
            var wnd = new WaitingForGoogleDriveWindow();
            try
            {
                wnd.Run();

                return new GoogleDriveAuthenticationResult()
                {
                    RefreshToken = wnd.GoogleDriveAuthenticationResult.refreshToken,
                    Success = wnd.GoogleDriveAuthenticationResult.success
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public bool ShowOnePasswordMyAccountSettings()
        {
            return UIManager.ShowOnePasswordMyAccountSettings();
        }

        /// <summary>
        /// True only when the settings window closes with ResponseType.Ok; Cancel, closing the
        /// window or any other code give false.
        /// </summary>
        public bool ShowKeeperMyAccountSettings()
        {
            var wnd = new KeeperMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Any response other than Ok yields Canceled true with no account; otherwise the window's
        /// SelectedSafeAccount is returned with Canceled false.
        /// </summary>
        public ISelectBeyondTrustSafePasswordResult SelectBeyondTrustSafePassword(BeyondTrustPasswordSafeConsoleReader reader)
        {
            var wnd = new SelectBeyondTrustSafePasswordWindow(reader);
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                {
                    return new SelectedBeyondTrustSafePasswordResult()
                    {
                        Canceled = true
                    };
                }

                return new SelectedBeyondTrustSafePasswordResult()
                {
                    Canceled = false,
                    Account = wnd.SelectedSafeAccount
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// May return without showing the dialog: when the window reports a filtered list, the
        /// match count decides whether the user is asked at all.
        /// </summary>
        public EntrySummary SelectSolrotiaEntry(RDMSConnectionDataSource datasource, Guid repositoryId, Connection connection)
        {
            var wnd = new SelectSOLROTIACredentialEntryWindow(datasource, repositoryId, connection);
            // Only a filtered window takes the shortcut; an unfiltered one always goes on to the
            // modal run below.
            if (wnd.IsFiltered)
            {
                switch (wnd.GetEntriesCount())
                {
                    // No matching entry: an error message is shown and
                    // UserCancelConnectionException is thrown, so the caller's connection attempt
                    // is aborted instead of receiving null.
                    case 0:
                        ShowErrorMessage(Properties.MsgResources.CannotFindAnyMatchingCredentials);
                        throw new UserCancelConnectionException();
                    // Exactly one match is returned directly without showing the window, e.g. a
                    // filter that leaves a single entry skips the prompt.
                    case 1:
                        return wnd.GetFilteredEntry();
                }
            }

            // Reached with an unfiltered list or with two or more filtered matches; here null
            // again means the user did not confirm with Ok.
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                    return null;

                return wnd.SelectedEntry;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public string SelectHost(IWindow window = null)
        {
            return UIManager.SelectHost(window);
        }

        public string SelectDaldevelHubBusinessUrl(string[] urls)
        {
            return string.Empty;
        }

        /// <summary>
        /// Forwards to SessionMenuManager; importer is optional and passed through as null when
        /// omitted.
        /// </summary>
        public void SelectImportSessionList(Connection[] connections, Daldevel.RemoteDesktopManager.Business.Importers.CsvPasswordImporter importer = null)
        {
            Daldevel.RemoteDesktopManager.Managers.SessionMenuManager.SelectImportSessionList(connections, importer);
        }

        /// <summary>
        /// Returns the chosen entry's user name and password together with the browse parameters
        /// that identify it, or a cancelled result carrying
        /// CredentialDynamicParameterBrowseResult(false).
        /// </summary>
        public ISelectPasswordSafeEntryResult SelectPasswordSafeEntry(CredentialsConnection credentialsConnection)
        {
            var wnd = new SelectPasswordSafeEntryWindow(credentialsConnection.PasswordSafeDatabase);
            // Any response other than Ok destroys the window first and then returns the cancelled
            // result, so no window property is read on that path.
            if (wnd.Run() != (int)Gtk.ResponseType.Ok)
            {
                wnd.Destroy();
                return new SelectPasswordSafeEntryResult { Canceled = true, CredentialDynamicParameter = new CredentialDynamicParameterBrowseResult(false) };
            }

            // The reader, uuid and name are copied into locals before Destroy so they stay
            // available after the window is gone.
            var reader = wnd.PasswordSafeReader;
            var uuid = wnd.PasswordSafeUuid;
            var name = wnd.PasswordSafeName;
            wnd.Destroy();

            // Password and user name are fetched from the reader only now, after the window has
            // been destroyed, using the uuid captured above.
            return new SelectPasswordSafeEntryResult
            {
                Canceled = false,
                Password = reader.GetPassword(uuid),
                Username = reader.GetUserName(uuid),
                CredentialDynamicParameter = new CredentialDynamicParameterBrowseResult(true, uuid, name)
            };
        }

        /// <summary>
        /// Static, so it can be called without a UIService instance; it forwards everything to
        /// UIManager.ShowLogFile.
        /// </summary>
        public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            UIManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }

        public bool ShowAzureKeyVaultMyAccountSettings()
        {
            var wnd = new AzureKeyVaultMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public bool ShowBitwardenMyAccountSettings()
        {
            return UIManager.ShowBitwardenMyAccountSettings();
        }

        /// <summary>
        /// The first tuple item is a canceled flag and the second the chosen option. The Yes button
        /// is labelled with the NoEncryption text and the No button with the Encryption text, so
        /// Yes gives (false, NoEncryption), No gives (false, Encryption), and Cancel, closing the
        /// window or any other response give (true, NoEncryption).
        /// </summary>
        public (bool, BackupCleanUpOptions) ShowSelectBackupCleanUpOption()
        {
            using (var wnd = new YesNoCancelMessageDialog(ImageResources.RibbonRDMOBackupExecuteLarge,
                                                          UIResources.lblBackupHistoryEncryption,
                                                          LocalizationManager.GetEnumText(BackupCleanUpOptions.NoEncryption),
                                                          LocalizationManager.GetEnumText(BackupCleanUpOptions.Encryption),
                                                          UIResources.butCancel))
            {

                // The integer from Run is cast to ResponseType once so the comparisons below work
                // on the enum.
                var result = (ResponseType)wnd.Run();

                wnd.Destroy();

                if (result == ResponseType.Yes)
                    return (false, BackupCleanUpOptions.NoEncryption);
                else if (result == ResponseType.No)
                    return (false, BackupCleanUpOptions.Encryption);

                return (true, BackupCleanUpOptions.NoEncryption);
            }
        }

        /// <summary>
        /// A non-Ok response sets SelectedAccount null explicitly and Canceled true; Ok copies the
        /// window's SelectedAccount with Canceled false.
        /// </summary>
        public ISelectBitwardenPasswordEntryResult ShowSelectBitwardenEntry()
        {
            var wnd = new SelectBitwardenEntryWindow();
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                {
                    return new SelectedBitWardenEntry()
                    {
                        SelectedAccount = null,
                        Canceled = true
                    };
                }

                return new SelectedBitWardenEntry()
                {
                    SelectedAccount = wnd.SelectedAccount,
                    Canceled = false
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public bool ShowKasperskyMyAccountSettings()
        {
            return UIManager.ShowKasperskyMyAccountSettings();
        }

        public bool ShowChangePassword(SecuritySubDataSource securitySubDataSource, UserEntity user = null, bool isCustomUser = false, bool canCancel = true)
        {
            return UIManager.ShowChangePassword(securitySubDataSource, user, isCustomUser, canCancel);
        }

        /// <summary>
        /// Maps the window's response onto WinForms DialogResult values: Ok becomes DialogResult.OK
        /// and every other code, including closing the window, becomes DialogResult.Cancel.
        /// </summary>
        public DialogResult ShowCompareView(string html)
        {
            var wnd = new CompareWindow(html);
            try
            {
                return wnd.Run() == (int)ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Defaults to MessageBoxIcon.Question and a non-default Yes button; both are passed
        /// through to UIManager.
        /// </summary>
        public bool ShowConfirmationMessage(string message, bool defaultYesButton = false, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Question)
        {
            return UIManager.ShowConfirmationMessage(message, defaultYesButton, messageBoxIcon);
        }

        public bool ShowConnectionAlreadyOpenedConfirmation(Connection connection, string userName, string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session)
        {
            return UIManager.ShowConnectionAlreadyOpenedConfirmation(connection, userName, databaseUsername, connectionUser, computerName, openedSince, comment, session);
        }

        /// <summary>
        /// Only the concrete ConnectionEditorParameters type is supported; any other implementation
        /// of the interface, or null, returns Edited false without opening an editor.
        /// </summary>
        public IConnectionEditorResult ShowConnectionEditor(IConnectionEditorParameters connectionEditorParameters)
        {
            if (!(connectionEditorParameters is ConnectionEditorParameters parameters))
                return new ConnectionEditorResult { Edited = false };

            // Edited is true only when ActionManager's editor returns DialogResult.OK.
            return new ConnectionEditorResult()
            {
                Edited = Managers.ActionManager.ShowConnectionEditor(parameters) == DialogResult.OK
            };
        }

        /// <summary>
        /// The two strings come back from UIManager exactly as that method returns them.
        /// </summary>
        public (string, string) ShowConnectionLogCloseConnectionCommentView(string connectionName, DateTime startDate, string logTicketNumber, bool commentIsRequired, bool ticketNumberIsRequired)
        {
            return UIManager.ShowConnectionLogCloseConnectionCommentView(connectionName, startDate, logTicketNumber, commentIsRequired, ticketNumberIsRequired);
        }

        public void ShowConnectionLogClosePrompt(ConnectionLogEntity connectionLog)
        {
            UIManager.ShowConnectionLogClosePrompt(connectionLog);
        }

        /// <summary>
        /// The response code is not inspected; the method simply blocks until the entry window is
        /// closed, then destroys it.
        /// </summary>
        public void ShowConnectionLogEntryView(ConnectionLogEntity connectionLogRow)
        {
            var wnd = new ConnectionLogEntryWindow(connectionLogRow);
            try
            {
                wnd.Run();
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// All flags, including the optional isOpenCredentialComment, are passed to UIManager
        /// unchanged.
        /// </summary>
        public ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment = false)
        {
            return UIManager.ShowConnectionLogOpenConnectionCommentView(connectionName, commentIsRequired, ticketNumberIsRequired, isOpenCredentialComment);
        }

        public void ShowConnectionLogOpenPrompt(ConnectionLogEntity connectionLog)
        {
            UIManager.ShowConnectionLogOpenPrompt(connectionLog);
        }

        /// <summary>
        /// True only when the settings window closes with ResponseType.Ok; the finally block
        /// destroys it on every path.
        /// </summary>
        public bool ShowSolroTiarkAimMyAccountSettings()
        {
            var wnd = new SolroTiarkAimMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public bool ShowSolroTiarkMyAccountSettings()
        {
            var wnd = new SolroTiarkMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// A non-Ok response returns Canceled true with SelectedHost set to string.Empty rather
        /// than null, so callers can read the host without a null check.
        /// </summary>
        public ISolroTiarkHostResult ShowSolroTiarkSelectHost(Connection[] connections, string[] remoteMachines = null, bool accessRestrictedToRemoteMachines = false)
        {
            var wnd = new SelectSolroTiarkHostWindow(connections, remoteMachines, accessRestrictedToRemoteMachines);
            try
            {
                var result = wnd.Run();
                
                if (result != (int)ResponseType.Ok)
                {
                    return new SolroTiarkHost()
                    {
                        Canceled = true,
                        SelectedHost = string.Empty
                    };
                }

                return new SolroTiarkHost()
                {
                    Canceled = false,
                    SelectedHost = wnd.SelectedHost
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Maps three outcomes of the validation-code window: a retry request, a cancellation, or
        /// an entered token with the remember choice.
        /// </summary>
        public IDashlaneLoginResult ShowDashlaneTwoFactorLogin(DashlanePasscodeType passcodeType)
        {
            switch (passcodeType)
            {
                case DashlanePasscodeType.GoogleAuth:
                    var _ = MsgResources.DashlaneGoogleAuthEnterCode;
                    break;
                case DashlanePasscodeType.Email:
                    _ = MsgResources.DashlaneEmailOnTheWay;
                    break;
                default:
                    _ = MsgResources.DashlaneEmailOnTheWay;
                    break;
            }

            var wnd = new DashlaneValidationCodeWindow(passcodeType);
            try
            {
                var result = (ResponseType)wnd.Run();
                // Reject is tested before the general non-Ok check so it becomes Retry; checking
                // in the other order would report a retry request as a plain cancellation.
                if (result == ResponseType.Reject)
                {
                    return new DashlaneLoginResult
                    {
                        Retry = true
                    };
                }
                else if (result != ResponseType.Ok)
                {
                    return new DashlaneLoginResult
                    {
                        Canceled = true
                    };
                }

                // Retry and Canceled keep their default false here, so only this path carries a
                // token.
                return new DashlaneLoginResult
                {
                    Result = wnd.Token,
                    Remember = wnd.RememberMe
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public bool ShowDashlaneMyAccountSettings()
        {
            var wnd = new DashlaneMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public void ShowDiagnoseMCDFOfflineCache(BaseConnectionDataSource dataSource)
        {
            // DataSource is assigned in the object initializer so it is already set when Run shows
            // the window, which is then destroyed once Run returns.
            var wnd = new DiagnoseMCDFOfflineCacheWindow { DataSource = dataSource };
            wnd.Run();
            wnd.Destroy();
        }

        public void ShowDiagnoseSQLiteOfflineCache(BaseConnectionDataSource dataSource, bool cache)
        {
            // Both DataSource and Cache are set before Run; the window is destroyed after Run
            // returns.
            var wnd = new DiagnoseSQLiteOfflineCacheWindow { DataSource = dataSource, Cache = cache };
            wnd.Run();
            wnd.Destroy();
        }

        /// <summary>
        /// Ok maps to DialogResult.OK and every other response to DialogResult.Cancel.
        /// </summary>
        public DialogResult ShowWaitingForDropBox()
        {
            var wnd = new WaitingForDropboxWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Same mapping as the Dropbox wait window: Ok gives DialogResult.OK, anything else
        /// DialogResult.Cancel.
        /// </summary>
        public DialogResult ShowWaitingForLucid()
        {
            var wnd = new WaitingForLucidWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok ? DialogResult.OK : DialogResult.Cancel;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Shows the Duo authentication window for one device and returns whether access was
        /// allowed plus any login info and passcode the window collected.
        /// </summary>
        public IDuoAuthenticationResult ShowDuoAuthenticationLogin(DuoDevice device, TwoFactorUsageMode usageMode, string accountName,
            Func<DuoCapability, string, string, CancellationToken?, RDMSLoginInfo> getDuoAuthenticationChoice = null)
        {
            var wnd = new DuoAuthenticationWindow(device, usageMode) { AccountName = accountName };
            // The callback is assigned only when supplied, so a null argument leaves the window's
            // own GetDuoAuthenticationChoice value in place.
            if (getDuoAuthenticationChoice != null)
                wnd.GetDuoAuthenticationChoice = getDuoAuthenticationChoice;

            try
            {
                var result = wnd.Run();

                // A non-Ok response sets IsAllowed false explicitly alongside Canceled, so callers
                // reading only IsAllowed still treat it as a denial.
                if (result != (int)ResponseType.Ok)
                {
                    return new DuoAuthenticationResult
                    {
                        Canceled = true,
                        IsAllowed = false
                    };
                }

                return new DuoAuthenticationResult
                {
                    Canceled = false,
                    IsAllowed = wnd.IsAllowed,
                    LoginInfo = wnd.RDMSLoginInfo,
                    Passcode = wnd.Passcode
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// True only for ResponseType.Ok; any other code, including closing the window, gives
        /// false.
        /// </summary>
        public bool ShowSOLROTIAMyAccountSettings()
        {
            var wnd = new SOLROTIAMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Builds button labels and their actions in one list so the index UIManager returns maps
        /// straight back to an action. With addAllOptions false the order is Cancel, Ignore, Add,
        /// Overwrite; with true it is Cancel, Ignore, Add, AddAll, Overwrite, OverwriteAll.
        /// </summary>
        public DuplicateAction ShowDuplicateActionMessage(string message, bool addAllOptions)
        {
            var options = new List<Tuple<string, DuplicateAction>>();

            options.Add(new Tuple<string, DuplicateAction>(UIResources.butCancel, DuplicateAction.Cancel));
            options.Add(new Tuple<string, DuplicateAction>(UIResources.butIgnore, DuplicateAction.Ignore));
            options.Add(new Tuple<string, DuplicateAction>(UIResources.butAdd, DuplicateAction.Add));

            if (addAllOptions)
                options.Add(new Tuple<string, DuplicateAction>(UIResources.butAddAll, DuplicateAction.AddAll));

            options.Add(new Tuple<string, DuplicateAction>(UIResources.butOverwrite, DuplicateAction.Overwrite));

            if (addAllOptions)
                options.Add(new Tuple<string, DuplicateAction>(UIResources.butOverwriteAll, DuplicateAction.OverwriteAll));

            // Only the labels are sent to UIManager; the parallel DuplicateAction values stay in
            // the list for the lookup below.
            var result = UIManager.ShowActionsMessage(ImageResources.RibbonInformationLarge, message,
                             options.Select(option => option.Item1).ToArray());

            // Indexes the same list, e.g. result 3 means Overwrite without the all options but
            // AddAll with them; an index outside the list throws ArgumentOutOfRangeException.
            return options[result].Item2;
        }

        /// <summary>
        /// A null log returns Canceled true without opening any window. TicketNumber is never set
        /// here, so it stays null in every result.
        /// </summary>
        public IConnectionLogResult ShowEditConnectionLogNote(ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
                return new ConnectionLogResult() { Canceled = true };

            // The note window is prefilled with the log's current comment, so confirming without
            // edits returns that same text.
            var wnd = new ConnectionLogNoteWindow(false) { Message = connectionLog.Comment };
            try
            {
                if(wnd.Run() != (int)ResponseType.Ok)
                {
                    return new ConnectionLogResult()
                    {
                        Canceled = true
                    };
                }

                return new ConnectionLogResult()
                {
                    Canceled = false,
                    Message = wnd.Message
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public IConnectionLogResult ShowEditConnectionLogOpenConnectionComment(ConnectionLogEntity connectionLog)
        {
            return UIManager.ShowEditConnectionLogOpenConnectionComment(connectionLog);
        }

        public bool ShowErrorDetailMessage(Exception exception)
        {
            return UIManager.ShowErrorDetailMessage(exception);
        }

        /// <summary>
        /// The error message overloads all forward to UIManager.ShowErrorMessage; overloads without
        /// informative text pass none.
        /// </summary>
        public bool ShowErrorMessage(string message, string informativeText, bool direct = false)
        {
            return UIManager.ShowErrorMessage(message, informativeText);
        }

        public bool ShowErrorMessage(string message, bool direct = false)
        {
            return UIManager.ShowErrorMessage(message);
        }

        /// <summary>
        /// Passes null as the informative text so only the message and the target window reach
        /// UIManager.
        /// </summary>
        public bool ShowErrorMessage(string message, IWindow inWindow, bool direct = false)
        {
            return UIManager.ShowErrorMessage(message, null, inWindow);
        }

        public bool ShowErrorMessage(string message, string informativeText, IWindow inWindow, bool direct = false)
        {
            return UIManager.ShowErrorMessage(message, informativeText, inWindow);
        }

        public bool ShowExpiredSubscriptionMessage()
        {
            return UIManager.ShowExpiredSubscriptionMessage();
        }

        /// <summary>
        /// Forwards the product type so UIManager can build the not-licensed notice for that
        /// module.
        /// </summary>
        public void ShowModuleNotLicensed(Business.ProductLicense.ProductTypes productType)
        {
            UIManager.ShowModuleNotLicensed(productType);
        }

        public bool ShowFeatureNotSupported()
        {
            return UIManager.ShowFeatureNotSupported();
        }

        public bool ShowFeatureNotSupported(string message)
        {
            return UIManager.ShowFeatureNotSupported(message);
        }

        public bool ShowFeatureNotSupported(string message, bool downloadPreviousVersion)
        {
            return UIManager.ShowFeatureNotSupported(message);
        }

        /// <summary>
        /// exclude is a params array, so callers can list any number of FileExistsResult values, or
        /// none.
        /// </summary>
        public FileExistsResult ShowFileExists(string filename, params FileExistsResult[] exclude)
        {
            return UIManager.ShowFileExists(filename, exclude);
        }

        public bool ShowFreeRegistration()
        {
            return UIManager.ShowFreeRegistration();
        }

        public ISharePasswordResult ShowGoogleAuthenticatorLogin(string account)
        {
            return UIManager.ShowGoogleAuthenticatorLogin(account);
        }

        public IHubOfflinePasswordResult ShowHubOfflinePassword(EncryptionContext lucidEncryptionContext)
        {
            return UIManager.ShowHubOfflinePassword(lucidEncryptionContext);
        }

        /// <summary>
        /// Unlike most dialogs here, only an explicit ResponseType.Cancel counts as cancellation;
        /// Ok, closing the window (DeleteEvent) and any other code return Canceled false with the
        /// window's ValidationCode and RememberDevice.
        /// </summary>
        public IPasscodeResult ShowPasswordManagementTwoFactorLogin(PasswordManagerAccessTwoFactorMode? mode, bool rememberMeVisible = true)
        {
            var wnd = new PasswordManagementTwoFactorLoginWindow(mode, rememberMeVisible);
            try
            {
                var result = wnd.Run();
                
                if (result == (int)ResponseType.Cancel)
                {
                    return new PasscodeResult
                    {
                        Canceled = true
                    };
                }

                return new PasscodeResult
                {
                    Canceled = false,
                    Result = wnd.ValidationCode,
                    Remember = wnd.RememberDevice
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// All three optional arguments default to null and are passed to UIManager as they are.
        /// </summary>
        public string ShowLoginPassword(string title = null, Image icon = null, string passwordLabel = null)
        {
            return UIManager.ShowLoginPassword(title, icon, passwordLabel);
        }

        public ILogOpenConnectionComment ShowLogOpenConnectionComment(string connectionName, bool isRequired, bool isRequiredTicket, bool isOpenCredentialComment = false)
        {
            return UIManager.ShowLogOpenConnectionComment(connectionName, isRequired, isRequiredTicket, isOpenCredentialComment);
        }

        public void ShowMessage(string message)
        {
            UIManager.ShowMessage(message);
        }

        public IMySQLLoginResult ShowMySQLLogin(string userName, bool userNameEditable, string database, bool isOfflinePrompt = false)
        {
            return UIManager.ShowMySQLLogin(userName, userNameEditable, database, isOfflinePrompt);
        }

        public bool ShowOKCancelConfirmationMessage(string message)
        {
            return UIManager.ShowOkCancelConfirmationMessage(message);
        }

        public DialogResult ShowOKCancelWarningMessage(string message)
        {
            return UIManager.ShowOkCancelWarningMessage(message);
        }

        public ISharePasswordResult ShowOnePasswordLogin(string database)
        {
            return UIManager.ShowOnePasswordLogin(database);
        }

        /// <summary>
        /// The chosen paths reach the caller through action rather than a return value.
        /// </summary>
        public void ShowOpenPanel(string[] extensions, bool mutipleSelection, Action<string[]> action, bool asynchronous = true, bool resolveAliases = true)
        {
            UIManager.ShowOpenPanel(extensions, mutipleSelection, action);
        }

        /// <summary>
        /// Returns string.Empty for any response other than Ok; otherwise the passphrase is copied
        /// from the window before Destroy and returned.
        /// </summary>
        public string ShowPassPortalOrganizationPassphrase()
        {
            var wnd = new PassPortalOrganizationPassphraseWindow();
            var result = wnd.Run();
            if (result != (int)ResponseType.Ok)
            {
                wnd.Destroy();
                return string.Empty;
            }

            var passphrase = wnd.Passphrase;
            wnd.Destroy();

            return passphrase;
        }

        /// <summary>
        /// The response is captured before Destroy and compared afterwards, so the window is gone
        /// before the caller sees the result.
        /// </summary>
        public bool ShowPleasantPasswordServerMyAccountSettings(CredentialsConnection connection)
        {
            var wnd = new PleasantPasswordServerMyAccountSettingsWindow(connection);
            var result = wnd.Run();
                
            wnd.Destroy();

            return result == (int)ResponseType.Ok;
        }

        /// <summary>
        /// The token list and current token go to the editor; null comes back for any response
        /// other than Ok, otherwise the window's PMProToken.
        /// </summary>
        public PMProToken ShowPMProAccountEditor(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly = false)
        {
            var wnd = new PMProAccountEditorWindow(tokens, currentToken, isNew, tokenOnly);
            try
            {
                var result = wnd.Run();
                
                if (result != (int)ResponseType.Ok)
                    return null;

                return wnd.PMProToken;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public EmailInfo ShowRDMOSendDBSchemaMessageView(EmailInfo emailInfo, string body = null, IWindow window = null)
        {
            return UIManager.ShowRDMOSendDBSchemaMessageView(emailInfo, body, window);
        }

        /// <summary>
        /// Loads the given email details into a support message window and returns the edited email
        /// plus the two send options, or Canceled true.
        /// </summary>
        public ISupportMessageResult ShowRDMOSendSupportMessageView(EmailInfo emailInfo, bool includeInfo, IWindow window = null)
        {
            var wnd = new RDMOSendSupportMessageWindow();
            try
            {
                // IncludeInfo and the email fields are loaded before Run so the user sees them
                // when the dialog opens.
                wnd.IncludeInfo = includeInfo;
                wnd.LoadInControls(emailInfo);

                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                {
                    return new SupportMessageResult()
                    {
                        Canceled = true
                    };
                }

                // SaveFromControls reads the edited fields back into an EmailInfo while the window
                // still exists; Destroy runs only afterwards in the finally block.
                return new SupportMessageResult()
                {
                    Canceled = false,
                    EmailInfo = wnd.SaveFromControls(),
                    SendDataSourceInfo = wnd.SendDataSourceInfo,
                    SendDiagnostic = wnd.SendDiagnostic
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public IRDMSLoginResult ShowRDMSLogin(string userName, string password, bool canChangeUserName = true, bool offlinePromptMode = false, bool showGoOffline = false, bool unlockMode = false)
        {
            return UIManager.ShowRDMSLogin(userName, password, canChangeUserName, offlinePromptMode, showGoOffline, unlockMode);
        }

        /// <summary>
        /// Ok carries the validation code; Reject is cancelled but copies the window's GoOffline
        /// and IsTwoFactor, so it is the only cancelled path that can ask to go offline; any other
        /// code returns cancelled with GoOffline false.
        /// </summary>
        public IRDMS2FLoginResult ShowRDMSTwoFactorLogin(TwoFactorInfo twoFactorInfo, bool showGoOffline, bool isTwoFactor, bool firstAttempt)
        {
            var wnd = new RDMS2FAWindow(twoFactorInfo, firstAttempt) { ShowGoOffline = false, IsTwoFactor = isTwoFactor };
            var result = (ResponseType)wnd.Run();
            if (result == ResponseType.Ok)
                return new RDMS2FLoginResult() { Canceled = false, GoOffline = wnd.GoOffline, IsTwoFactor = wnd.IsTwoFactor, ValidationCode = wnd.ValidationCode };
            else if (result == ResponseType.Reject)
                return new RDMS2FLoginResult() { Canceled = true, GoOffline = wnd.GoOffline, IsTwoFactor = wnd.IsTwoFactor };

            return new RDMS2FLoginResult() { Canceled = true, GoOffline = false };
        }

        /// <summary>
        /// hasChanges is filled by UIManager through the out parameter and returned to the caller
        /// unchanged.
        /// </summary>
        public bool ShowRegistrationOption(out bool hasChanges)
        {
            return UIManager.ShowRegistrationOption(out hasChanges);
        }

        /// <summary>
        /// The chosen path is delivered through fileSelected, not returned.
        /// </summary>
        public void ShowSavePanel(string[] extensions, string defaultFileName, bool allowOtherExtensions, bool canCreateDirectories,
            Action<string> fileSelected, bool asynchronous = true)
        {
            UIManager.ShowSavePanel(extensions, defaultFileName, fileSelected);
        }

        /// <summary>
        /// Credential is read only for ResponseType.Ok and captured before Destroy; any other
        /// response returns null.
        /// </summary>
        public SecretServerCredential ShowSecretServerPasswordView(string organization, string domain, string username, bool useRadius)
        {
            var wnd = new SecretServerPasswordWindow(organization, domain, username, useRadius);
            var credential = wnd.Run() == (int)ResponseType.Ok ? wnd.Credential : null;

            wnd.Destroy();

            return credential;
        }

        public bool ShowSecretServerMyAccountSettings()
        {
            var wnd = new SecretServerMyAccountSettingsWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Returns the entered code for ResponseType.Ok and null for anything else, so an empty
        /// code and a cancellation stay distinguishable.
        /// </summary>
        public string ShowSecretServerTwoFactorLogin()
        {
            var wnd = new SecretServerTwoFactorWindow();
            try
            {
                return wnd.Run() == (int)ResponseType.Ok ? wnd.Code : null;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public Connection ShowSelectCredentialsFromList(Connection[] credentials, string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch)
        {
            return UIManager.ShowSelectCredentialsFromList(credentials, groupName, promptFromPrivateVault, isPrivateVaultSearch);
        }

        /// <summary>
        /// The safes, URL, virtual application name and token are handed to the window; null
        /// signals a response other than Ok.
        /// </summary>
        public SolroTiarkAccountV10 ShowSelectSolroTiarkAccount(SolroTiarkSafe[] safes, string url, string virtualAppName, string token)
        {
            var wnd = new SelectSolroTiarkAccountWindow(safes, url, virtualAppName, token);
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                    return null;

                return wnd.SelectedAccount;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public Connection ShowSelectEntry(Connection[] connections, bool disableLoadSubConnectionInTreeView = false)
        {
            return UIManager.ShowSelectEntry(connections, "", null);
        }

        /// <summary>
        /// Convenience overload that forwards to the full version with a null window.
        /// </summary>
        public void ShowSelectExportMode(SerializationFormat serializationFormat,
            string fileName, Action<IExportModeResult> processResult, bool canExcludeShortcuts = false)
        {
            ShowSelectExportMode(serializationFormat, fileName, processResult, null, canExcludeShortcuts);
        }

        /// <summary>
        /// Two modal steps, options first and then a save-file chooser; every normal exit calls
        /// processResult exactly once, either with Canceled true from one of the two steps or with
        /// the full result.
        /// </summary>
        public void ShowSelectExportMode(SerializationFormat serializationFormat,
            string fileName, Action<IExportModeResult> processResult, IWindow window, bool canExcludeShortcuts = false)
        {
            var wnd = new SelectExportModeWindow { CanExcludeShortcuts = canExcludeShortcuts };
            try
            {
                // Cancelling the options window reports Canceled true without ever opening the
                // file chooser.
                if (wnd.Run() != (int)ResponseType.Ok)
                {
                    processResult(new ExportModeResult() { Canceled = true });
                    return;
                }

                // Picks the allowed file extensions from the format: JSON uses the JSON filter,
                // both XML variants share the XML connection filter, and any other format falls
                // back to the application's default filter.
                var validExtensions = serializationFormat switch
                {
                    SerializationFormat.Json => FilterConsts.JSON_FILTER,
                    SerializationFormat.Xml or SerializationFormat.OldXml => FilterConsts.XML_CONNECTION_FILTER,
                    _ => ApplicationManager.Descriptor.DefaultFilter
                };

                // The chooser is parented to UIManager's current modal window so it stacks above
                // the options window, and its filter is created empty, ready for the patterns
                // added below.
                var fileChooser = new Gtk.FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), Gtk.FileChooserAction.Save,
                    UIResources.lblCancel, ResponseType.Cancel, UIResources.lblSave, ResponseType.Accept)
                { Filter = new Gtk.FileFilter(), CurrentName = fileName };
                // The chooser opens in the user's profile folder.
                fileChooser.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

                // Each extension becomes a glob pattern, e.g. an extension ext1 adds *.ext1 to the
                // filter.
                Array.ForEach(validExtensions, ext => fileChooser.Filter.AddPattern($"*.{ext}"));

                try
                {
                    // The chooser's accept button was created with ResponseType.Accept, so only
                    // that code continues to the export.
                    if (fileChooser.Run() != (int)Gtk.ResponseType.Accept)
                    {
                        processResult(new ExportModeResult() { Canceled = true });
                        return;
                    }

                    // Keeps the name if it already ends with any allowed extension, compared
                    // case-insensitively in the current culture; otherwise Path.ChangeExtension
                    // applies the first one, which replaces an existing extension. With ext1
                    // first, backup becomes backup.ext1, backup.EXT1 stays, and report.txt becomes
                    // report.ext1.
                    var fullFilePath = validExtensions.Any(extension => fileChooser.Filename.EndsWith("." + extension, StringComparison.CurrentCultureIgnoreCase))
                        ? fileChooser.Filename
                        : Path.ChangeExtension(fileChooser.Filename, validExtensions[0]);

                    // The option values are read from the options window, which is still alive
                    // because its Destroy sits in the outer finally block.
                    processResult(new ExportModeResult()
                    {
                        Canceled = false,
                        ExcludeShortcuts = wnd.ExcludeShortcuts,
                        FileName = fullFilePath,
                        IncludeCredentials = wnd.IncludeCredentials,
                        IncludeSecurityGroups = wnd.IncludeSecurityGroups,
                        MasterKey = wnd.MasterKey,
                        RemoveAllFolders = wnd.RemoveAllFolders,
                        ExportFileVersion = wnd.ExportFileVersion
                    });
                }
                finally
                {
                    // The inner finally destroys the chooser before the outer one destroys the
                    // options window, so both are released even if processResult throws.
                    fileChooser.Destroy();
                }
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public string ShowSelectFromAlternateHostList(string[] alternateHosts)
        {
            return UIManager.ShowSelectFromAlternateHostList(alternateHosts);
        }

        /// <summary>
        /// Any response other than Ok gives Canceled true; otherwise the selected secret is
        /// returned together with the window's KeyVaultClient so the caller can use the same
        /// client.
        /// </summary>
        public ISelectAzureKeyVaultResult ShowSelectAzureKeyVaultEntry(string url, string clientID, string clientSecret)
        {
            var wnd = new SelectAzureKeyVaultEntryWindow(url, clientID, clientSecret);
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                {
                    return new SelectedAzureKeyVaultEntry()
                    {
                        Canceled = true
                    };
                }

                return new SelectedAzureKeyVaultEntry()
                {
                    Canceled = false,
                    SelectedItem = wnd.SelectedItem,
                    Client = wnd.Client
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// The LastPass account list and account name are given to the window; on Ok the selected
        /// account's Name and Id are copied before Destroy, which requires SelectedAccount to be
        /// non-null at that point.
        /// </summary>
        public ISelectLastPassResult ShowSelectLastPassEntry(IEnumerable<PasswordManagerAccess.LastPass.Account> accountList, string accountName)
        {
            var wnd = new SelectLastPassEntryWindow(accountList, accountName);
            if (wnd.Run() != (int)ResponseType.Ok)
            {
                wnd.Destroy();
                return new SelectLastPassResult { Canceled = true };
            }

            var selectedAccount = wnd.SelectedAccount;
            wnd.Destroy();

            return new SelectLastPassResult
            {
                Canceled = false,
                Name = selectedAccount.Name,
                UuId = selectedAccount.Id
            };
        }

        /// <summary>
        /// Same flow as the overload above, but the window is built from the credentials connection
        /// instead of a ready-made account list.
        /// </summary>
        public ISelectLastPassResult ShowSelectLastPassEntry(CredentialsConnection credentialsConnection)
        {
            var wnd = new SelectLastPassEntryWindow(credentialsConnection);
            if (wnd.Run() != (int)ResponseType.Ok)
            {
                wnd.Destroy();
                return new SelectLastPassResult { Canceled = true };
            }

            var selectedAccount = wnd.SelectedAccount;
            wnd.Destroy();

            return new SelectLastPassResult
            {
                Canceled = false,
                Name = selectedAccount.Name,
                UuId = selectedAccount.Id
            };
        }

        /// <summary>
        /// On Ok the selected account and vault ID are returned with Canceled false; any other
        /// response returns Canceled true, and the finally block destroys the window on every path.
        /// </summary>
        public ISelectOnePasswordWebEntryResult ShowSelectOnePasswordWebEntry(VaultInfo[] vaults, PasswordManagerAccess.OnePassword.Session session)
        {
            var wnd = new SelectOnePasswordWebEntryWindow(vaults, session);
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                {
                    wnd.Destroy();
                    return new SelectOnePasswordWebEntryResult { Canceled = true };
                }

                return new SelectOnePasswordWebEntryResult
                {
                    Canceled = false,
                    Account = wnd.SelectedAccount,
                    VaultID = wnd.SelectedVaultID
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// On Ok the fields of SelectedPassword are copied into the result after Destroy; they are
        /// read from a local captured beforehand, not from the window.
        /// </summary>
        public ISelectPassPortalEntryResult ShowSelectPassPortalEntry(string url, string username, string password, string passphrase, PassPortalRequestUserResult requestUserResult)
        {
            var wnd = new SelectPassPortalPasswordEntryWindow(url, username, password, passphrase, requestUserResult);
            if (wnd.Run() != (int)ResponseType.Ok)
            {
                wnd.Destroy();
                return new SelectPassPortalEntryResult { Canceled = true };
            }

            var selectedPassword = wnd.SelectedPassword;
            wnd.Destroy();

            return new SelectPassPortalEntryResult
            {
                Canceled = false,
                ID = selectedPassword.Id,
                Username = selectedPassword.Username,
                Description = selectedPassword.Description,
                ClientID = selectedPassword.ClientId,
                ClientName = selectedPassword.ClientName,
                CredentialName = selectedPassword.CredentialName
            };
        }

        public ISelectPasswordListEntryResult ShowSelectPasswordListEntry(IEnumerable<PasswordListItem> passwords, Connection owner)
        {
            return UIManager.ShowSelectPasswordListEntry(passwords, owner);
        }

        /// <summary>
        /// On Ok the resource and account names and IDs are copied from the window; any other
        /// response returns Canceled true.
        /// </summary>
        public ISelectPMProEntry ShowSelectPMProEntry(CredentialsConnection connection)
        {
            var wnd = new SelectPMProEntryWindow(connection);
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                {
                    return new SelectPMProEntry()
                    {
                        Canceled = true
                    };
                }

                return new SelectPMProEntry()
                {
                    Canceled = false,
                    ResourceName = wnd.ResourceName,
                    ResourceID = wnd.ResourceID,
                    AccountName = wnd.AccountName,
                    AccountID = wnd.AccountID
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public ReportDescriptor ShowSelectReport()
        {
            return UIManager.ShowSelectReport();
        }

        public ISelectRepositoryResult ShowSelectRepository(IEnumerable<RepositoryEntity> repositories)
        {
            return UIManager.ShowSelectRepository(repositories);
        }

        public int ShowSelectScreenDisplay(Core.DataTable dataTable)
        {
            return UIManager.ShowSelectScreenDisplay(dataTable);
        }

        /// <summary>
        /// Uses the supplied reader or creates one from the credential; if its proxy is not
        /// connected, null is returned without showing a window, the same value a cancelled
        /// selection produces.
        /// </summary>
        public SecretServerEntry ShowSelectSecretServerEntry(CredentialsConnection credential, SecretServerReader reader)
        {
            var sReader = reader ?? new SecretServerReader(credential);
            if (!sReader.Proxy.IsConnected)
                return null;

            // The window is built with the same reader that passed the connection check, so it
            // works with that proxy.
            var wnd = new SelectSecretServerEntryWindow(credential, sReader);
            if (wnd.Run() != (int)ResponseType.Ok)
            {
                wnd.Destroy();
                return null;
            }

            var selectedEntry = wnd.SelectedSecretServerEntry;
            wnd.Destroy();

            return selectedEntry;
        }

        /// <summary>
        /// Any response other than Ok returns Canceled true.
        /// </summary>
        public ISelectSecretServerRestEntryResult ShowSelectSecretServerRestEntry(ISecretServerReader reader)
        {
            var wnd = new SelectSecretServerRestEntryWindow(reader);
            try
            {
                var result = wnd.Run();
                if(result != (int)ResponseType.Ok)
                {
                    return new SelectSecretServerRestEntryResult()
                    {
                        Canceled = true
                    };
                }

                // The null-conditional reads mean that Ok with no current secret still returns
                // Canceled false, with ID, Name and SecretTemplateName all null.
                return new SelectSecretServerRestEntryResult()
                {
                    ID = wnd.CurrentSecret?.ID,
                    Name = wnd.CurrentSecret?.Name,
                    SecretTemplateName = wnd.CurrentSecret?.SecretTemplateName
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Three outcomes: Cancel, Ok with a template ID, or any other response code, which becomes
        /// DialogResult.Yes without a TemplateId.
        /// </summary>
        public ISelectTemplateResult ShowSelectTemplate(Connection[] templates, bool addBlankTemplateButton = false, bool multiSelect = false, bool isOpenWithParameters = false)
        {
            var wnd = new SelectTemplateWindow(false, isOpenWithParameters)
            {
                Templates = templates,
                AllowBlankTemplate = addBlankTemplateButton
            };

            // Local templates are hidden before Run when TemplateManager reports they are
            // unsupported, so the user never sees them.
            if (!TemplateManager.IsLocalTemplateSupported)
                wnd.HideLocalTemplates();

            try
            {
                // Only Cancel maps to DialogResult.Cancel; closing the window produces a code that
                // reaches the default branch.
                switch ((ResponseType)wnd.Run())
                {
                    case ResponseType.Cancel:
                        return new SelectTemplateResult { Result = DialogResult.Cancel };
                    case ResponseType.Ok:
                        return new SelectTemplateResult
                        {
                            Result = DialogResult.OK,
                            TemplateId = wnd.TemplateID,
                            UseCredentialsFromTemplate = wnd.UseCredentialsFromTemplate
                        };
                    default:
                        return new SelectTemplateResult
                        {
                            Result = DialogResult.Yes,
                            UseCredentialsFromTemplate = wnd.UseCredentialsFromTemplate
                        };
                }
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// An Ok response with no selected account is also reported as cancelled, so a
        /// non-cancelled result always carries an account.
        /// </summary>
        public ISelectTrueKeyEntryResult ShowSelectTrueKeyEntry(CredentialsConnection credentialsConnection)
        {
            var wnd = new SelectTrueKeyEntryWindow(credentialsConnection);
            try
            {
                if (wnd.Run() != (int)ResponseType.Ok || wnd.SelectedAccount == null)
                {
                    return new SelectTrueKeyEntryResult { Canceled = true };
                }

                return new SelectTrueKeyEntryResult
                {
                    Canceled = false,
                    SelectedAccount = wnd.SelectedAccount
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// On Ok the selected account is captured before Destroy and returned with Canceled false;
        /// any other response destroys the window and returns Canceled true.
        /// </summary>
        public ISelectedZohoVaultEntry ShowSelectZohoVaulEntry(string userName, string password, string passphrase)
        {
            var wnd = new SelectZohoVaultEntryWindow(userName, password, passphrase);
            if (wnd.Run() != (int)ResponseType.Ok)
            {
                wnd.Destroy();
                return new SelectedZohoVaultEntry { Canceled = true };
            }

            var selectedAccount = wnd.SelectedAccount;
            wnd.Destroy();

            return new SelectedZohoVaultEntry
            {
                Canceled = false,
                Account = selectedAccount
            };
        }

        /// <summary>
        /// On Ok the window's SelectedEntry is returned as a Connection; any other response returns
        /// Canceled true with no entry.
        /// </summary>
        public ISelectDaldevelHubEntry ShowSelectDaldevelHubEntry(string server, string username, Daldevel.Hub.Clients.Vault vault)
        {
            var wnd = new SelectDaldevelHubEntryWindow(server, username, vault);
            try
            {
                var result = wnd.Run();

                if (result != (int)ResponseType.Ok)
                {
                    return new SelectedDaldevelHubEntry()
                    {
                        Canceled = true
                    };
                }

                return new SelectedDaldevelHubEntry()
                {
                    Canceled = false,
                    SelectedEntry = wnd.SelectedEntry
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public ISharePasswordResult ShowSharePasswordPrompt()
        {
            return UIManager.ShowSharePasswordPrompt();
        }

        /// <summary>
        /// Shows nothing to the user; the message is written to standard output with an ERROR
        /// SILENT prefix.
        /// </summary>
        public void ShowSilentErrorMessage(string message)
        {
            System.Console.WriteLine("ERROR SILENT: " + message);
        }

        public ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity, bool isOfflinePrompt = false,
            bool isUnlockMode = false, bool rememberCredentialsVisible = true)
        {
            return UIManager.ShowSQLServerLogin(userName, userNameEditable, database, domain, integratedSecurity, isOfflinePrompt, isUnlockMode, rememberCredentialsVisible);
        }

        /// <summary>
        /// ShowGoOffline is set before Run so the dialog is built with the right button state; true
        /// only for ResponseType.Ok.
        /// </summary>
        public bool ShowSyncOfflineChanges(List<Managers.OfflineChange> changes, bool showGoOffline)
        {
            var wnd = new SyncOfflineChangesWindow(changes);
            wnd.ShowGoOffline = showGoOffline;

            try
            {
                return wnd.Run() == (int)ResponseType.Ok;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// UIManager's boolean is wrapped as DontShowMessageAgain, so true means the user chose not
        /// to see this message again.
        /// </summary>
        public ISystemMessageResult ShowSystemMessage(string message)
        {
            var result = UIManager.ShowSystemMessage(message);
            return new SystemMessageResult()
            {
                DontShowMessageAgain = result
            };
        }

        public ITeamPassCredentialSelectionResult ShowTeamPassCredentialsSelection(string host, string apikey, string username, bool usePersonal)
        {
            // With usePersonal true the API key comes from the user settings and the apikey
            // argument is not used; otherwise the given key is passed to the window.
            var wnd = new SelectTeamPassEntryWindow(host, usePersonal ? DataSourceService.UserSettings.TeamPassApiKey : apikey, username);
            if (wnd.Run() != (int)ResponseType.Ok)
            {
                wnd.Destroy();
                return new TeamPassCredentialSelectionResult { Cancel = true };
            }

            var selectedTeamPassItem = wnd.SelectedTeamPassItem;
            wnd.Destroy();

            // Label, ID, Login and Password are read from the item captured before Destroy.
            return new TeamPassCredentialSelectionResult
            {
                Cancel = false,
                AccountName = selectedTeamPassItem.Label,
                AccountID = selectedTeamPassItem.ID,
                Login = selectedTeamPassItem.Login,
                Password = selectedTeamPassItem.Password
            };
        }

        /// <summary>
        /// OpenVault runs before the try block, and the outcome is judged only by whether Vault
        /// ended up non-null.
        /// </summary>
        public IOpenTrueKeyResult ShowTrueKeyUI(CredentialsConnection credentialsConnection)
        {
            var wnd = new TrueKeyUIWindow(credentialsConnection);
            wnd.OpenVault();
            try
            {
                if (wnd.Vault == null)
                {
                    return new OpenTrueKeyResult() { Canceled = true };
                }

                return new OpenTrueKeyResult()
                {
                    Canceled = false,
                    Vault = wnd.Vault
                };
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Only ResponseType.Yes maps to DialogResult.Yes; every other response, including closing
        /// the dialog, becomes DialogResult.Cancel.
        /// </summary>
        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, string message, bool offlineModeAvailable = true)
        {
            var wnd = new ConnectionErrorDialog(connectionDataSource, message, offlineModeAvailable, null);
            var result = (ResponseType)wnd.Run();
            wnd.Destroy();

            return result switch
            {
                Gtk.ResponseType.Yes => DialogResult.Yes,
                _ => DialogResult.Cancel
            };
        }

        public DialogResult ShowUnableToConnectToDataSource(BaseConnectionDataSource connectionDataSource, Exception ex, string message,
            bool offlineModeAvailable = true, bool largeMode = false)
        {
            // A null or empty message is replaced by the data source's own error text for the
            // exception; a non-empty message is shown as given.
            var wnd = new ConnectionErrorDialog(connectionDataSource,
                       string.IsNullOrEmpty(message) ? connectionDataSource.GetConnectionErrorMessage(ex) : message, offlineModeAvailable, ex);
            var result = (ResponseType)wnd.Run();
            wnd.Destroy();

            return result switch
            {
                Gtk.ResponseType.Yes => DialogResult.Yes,
                _ => DialogResult.Cancel
            };
        }

        public void ShowUpdateAvailable(Version version, string versionHistoryUrl, bool isBeta)
        {
            UIManager.ShowUpdateAvailable(version, versionHistoryUrl, isBeta);
        }

        public Business.DataSources.LogFilter ShowUserActivityReportOptions(string loggedUserName)
        {
            return UIManager.ShowUserActivityReportOptions(loggedUserName);
        }

        public IUserLoginResult ShowSecretServerLogin(string userName, string domain, string password)
        {
            return UIManager.ShowSecretServerLogin(userName, domain, password);
        }

        public IUserLoginResult ShowUserLogin(string userName, string domain, string password)
        {
            return UIManager.ShowUserLogin(userName, domain, password);
        }

        public void ShowValidationMessage(string message)
        {
            UIManager.ShowValidationMessage(message);
        }

        public string ShowVaultLogin(string vaultName, Image vaultImage)
        {
            return UIManager.ShowVaultLogin(vaultName, vaultImage);
        }

        /// <summary>
        /// A response other than Ok ends the running port knock sequence through PortKnockManager;
        /// Ok leaves it untouched.
        /// </summary>
        public void ShowWaitingForPortKnock()
        {
            var wnd = new WaitingForPortKnockWindow();
            try
            {
                if (wnd.Run() != (int)ResponseType.Ok)
                    Managers.PortKnockManager.EndSequence();
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// The wait time and optional custom message are passed to UIManager as given.
        /// </summary>
        public void ShowWaitingForVPN(int waitTime, string customMessage = null)
        {
            UIManager.ShowWaitingForVPN(waitTime, customMessage);
        }

        public void ShowWaitProgress(string message)
        {
            UIManager.ShowWaitProgress(message);
        }

        public void ShowWaitProgress(string message, int delay)
        {
        }

        /// <summary>
        /// Runs the action synchronously on the calling thread and returns when it finishes; no
        /// progress indicator is shown and message is not displayed.
        /// </summary>
        public void ShowWaitProgress(string message, Action action, IWindow window = null)
        {
            action();
        }

        /// <summary>
        /// Runs the action immediately, handing it a progress window whose SetProgress calls have
        /// no visible effect; maxProgress is not used.
        /// </summary>
        public void ShowWaitProgress(string message, int maxProgress, Action<IWaitProgressWindow> action, IWindow window = null)
        {
            action(new FakeProgressWindow());
        }

        /// <summary>
        /// Minimal IWaitProgressWindow implementation; SetProgress accepts any value and does
        /// nothing with it.
        /// </summary>
        private class FakeProgressWindow : IWaitProgressWindow
        {
            public void SetProgress(int progress)
            {
            }
        }

        public void ShowWarningMessage(string message, bool forceModal = false)
        {
            UIManager.ShowWarningMessage(message);
        }

        public IXmlMasterKeyResult ShowXmlMasteyKeyLogin()
        {
            return UIManager.ShowXmlDataSourceMasterKey();
        }

        /// <summary>
        /// Converts the image to a Gdk pixbuf for the Gtk dialog and supplies the standard Cancel
        /// label as the third button.
        /// </summary>
        public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, UIResources.butCancel);
        }

        /// <summary>
        /// Same as above but with a caller-chosen cancel label.
        /// </summary>
        public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText);
        }

        public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText, informativeText);
        }

        public DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText, string informativeText, IWindow window)
        {
            return UIManager.ShowYesNoCancelMessage(largeImage.ToPixbuf(), message, yesText, noText, cancelText, informativeText);
        }

        public DialogResult ShowYesNoQuestionMessage(string message)
        {
            return UIManager.ShowYesNoQuestionMessage(message);
        }

        public DialogResult ShowYesNoWarningMessage(string message)
        {
            return UIManager.ShowYesNoWarningMessage(message);
        }

        public ISharePasswordResult ShowYubikeyLogin()
        {
            return UIManager.ShowYubikeyLogin();
        }

        /// <summary>
        /// On Ok the password is copied before Destroy and returned with Cancel false; any other
        /// response destroys the window and returns Cancel true.
        /// </summary>
        public IZohoLoginResult ShowZohoLogin()
        {
            var wnd = new ZohoLoginWindow();
            if (wnd.Run() != (int)ResponseType.Ok)
            {
                wnd.Destroy();
                return new ZohoLoginResult { Cancel = true };
            }

            var password = wnd.Password;
            wnd.Destroy();

            return new ZohoLoginResult
            {
                Cancel = false,
                Password = password
            };
        }

        public void Sleep(int sleepTime)
        {
            UIManager.Sleep(sleepTime);
        }

        /// <summary>
        /// Closes the first embedded view whose connection ID matches; if none matches nothing
        /// happens.
        /// </summary>
        public void TryClose(Guid connectionID)
        {
            foreach (var embeddedView in EmbeddedViewManager.Children)
            {
                if (embeddedView.Connection.ID == connectionID)
                {
                    EmbeddedViewManager.Close(embeddedView);
                    // Stops after the first match, so at most one view is closed, and the loop
                    // does not keep enumerating Children after Close has run, which matters if
                    // Close removes the view from that collection.
                    break;
                }
            }
        }

        /// <summary>
        /// Focuses a container only when its embedded view has a connection, the IDs match and the
        /// container reports IsConnected; connection itself must be non-null or reading its ID
        /// throws.
        /// </summary>
        public void TryFocus(Connection connection)
        {
            EmbeddedViewManager.FocusEmbeddedView(containerView => containerView.EmbeddedView.Connection != null
                                                     && containerView.EmbeddedView.Connection.ID == connection.ID
                                                     && containerView.IsConnected);
        }

        /// <summary>
        /// Returns whatever the main form's Unlock reports, so the caller learns whether unlocking
        /// succeeded.
        /// </summary>
        public bool UnlockUI()
        {
            return UIManager.FrmMain.Unlock();
        }

        /// <summary>
        /// Holds the user's choice from ShowSystemMessage; true means the message should not be
        /// shown again.
        /// </summary>
        private class SystemMessageResult : ISystemMessageResult
        {
            public bool DontShowMessageAgain { get; set; }
        }

        /// <summary>
        /// Returned by ShowPasswordManagementTwoFactorLogin; Result holds the entered code and
        /// Remember the remember-device choice.
        /// </summary>
        private class PasscodeResult : IPasscodeResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
            public bool Remember { get; set; }
        }

        private class PromptSolroTiarkAIMResult : IPromptSolroTiarkAIMResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
        }

        private class AuthAnvilEntryResult : IAuthAnvilEntryResult
        {
            public CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
            public bool IsConnected { get; set; }
        }

        /// <summary>
        /// Returned by ShowEditConnectionLogNote, which fills Canceled and Message only, so
        /// TicketNumber stays null there.
        /// </summary>
        private class ConnectionLogResult : IConnectionLogResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
            public string TicketNumber { get; set; }
        }

        private class CredentialTypeResult : ICredentialTypeResult
        {
            public bool Canceled { get; set; }
            public string ConnectionSubType { get; set; }
            public CredentialResolverConnectionType CredentialType { get; set; }
        }

        private class SolroTiarkHost : ISolroTiarkHostResult
        {
            public bool Canceled { get; set; }
            public string SelectedHost { get; set; }
        }

        /// <summary>
        /// Retry, Canceled and a filled Result are set on separate paths in
        /// ShowDashlaneTwoFactorLogin, so at most one of them signals the outcome.
        /// </summary>
        private class DashlaneLoginResult : IDashlaneLoginResult
        {
            public bool Canceled { get; set; }
            public string Result { get; set; }
            public bool Remember { get; set; }
            public bool Retry { get; set; }
        }

        private class SelectLastPassResult : ISelectLastPassResult
        {
            public bool Canceled { get; set; }
            public string Name { get; set; }
            public string UuId { get; set; }
        }

        private class SelectOnePasswordWebEntryResult : ISelectOnePasswordWebEntryResult
        {
            public PasswordManagerAccess.OnePassword.Account Account { get; set; }
            public string VaultID { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectPassPortalEntryResult : ISelectPassPortalEntryResult
        {
            public bool Canceled { get; set; }
            public string ClientID { get; set; }
            public string ClientName { get; set; }
            public string CredentialName { get; set; }
            public string Description { get; set; }
            public string ID { get; set; }
            public string Username { get; set; }
        }

        private class ZohoLoginResult : IZohoLoginResult
        {
            public bool Cancel { get; set; }
            public string Password { get; set; }
        }

        private class SelectedAzureKeyVaultEntry : ISelectAzureKeyVaultResult
        {
            public bool Canceled { get; set; }
            public Microsoft.Azure.KeyVault.Models.SecretItem SelectedItem { get; set; }
            public Microsoft.Azure.KeyVault.KeyVaultClient Client { get; set; }
        }

        private class SelectedBitWardenEntry : ISelectBitwardenPasswordEntryResult
        {
            public PasswordManagerAccess.Bitwarden.Account SelectedAccount { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectedKasperskyEntry : ISelectKasperskyPasswordManagerEntryResult
        {
            public PasswordManagerAccess.Kaspersky.Account SelectedAccount { get; set; }
            public PasswordManagerAccess.Kaspersky.Credentials SelectedCredentials { get; set; }
            public bool Canceled { get; set; }
        }

        private class SelectedZohoVaultEntry : ISelectedZohoVaultEntry
        {
            public PasswordManagerAccess.ZohoVault.Account Account { get; set; }
            public bool Canceled { get; set; }
        }

        /// <summary>
        /// Result carries DialogResult.OK, Cancel or Yes from ShowSelectTemplate; TemplateId is
        /// filled only for OK.
        /// </summary>
        private class SelectTemplateResult : ISelectTemplateResult
        {
            public DialogResult Result { get; set; }
            public string TemplateId { get; set; }
            /// <summary>
            /// ShowSelectTemplate never sets TemplateIds, so results from it leave this null.
            /// </summary>
            public Guid[] TemplateIds { get; set; }
            public bool UseCredentialsFromTemplate { get; set; }
        }

        private class SelectTrueKeyEntryResult : ISelectTrueKeyEntryResult
        {
            public bool Canceled { get; set; }
            public PasswordManagerAccess.TrueKey.Account SelectedAccount { get; set; }
        }

        private class SupportMessageResult : ISupportMessageResult
        {
            public bool Canceled { get; set; }
            public EmailInfo EmailInfo { get; set; }
            public bool SendDataSourceInfo { get; set; }
            public bool SendDiagnostic { get; set; }
        }

        private class TeamPassCredentialSelectionResult : ITeamPassCredentialSelectionResult
        {
            public string AccountID { get; set; }
            public string AccountName { get; set; }
            public bool Cancel { get; set; }
            public string Login { get; set; }
            public string Password { get; set; }
        }

        private class SelectPasswordSafeEntryResult : ISelectPasswordSafeEntryResult
        {
            public bool Canceled { get; set; }
            public CredentialDynamicParameterBrowseResult CredentialDynamicParameter { get; set; }
            public string Password { get; set; }
            public string Username { get; set; }
        }

        /// <summary>
        /// ID is nullable because ShowSelectSecretServerRestEntry reads it through a
        /// null-conditional on the current secret.
        /// </summary>
        private class SelectSecretServerRestEntryResult : ISelectSecretServerRestEntryResult
        {
            public bool Canceled { get; set; }
            public int? ID { get; set; }
            public string Name { get; set; }
            public string SecretTemplateName { get; set; }
        }

        private class SelectPleasantPasswordServerEntry : ISelectPleasantPasswordServerEntry
        {
            public bool Canceled { get; set; }
            public string ID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Passed to the ShowSelectExportMode callback; every field except Canceled is filled only
        /// when both the options window and the file chooser were accepted.
        /// </summary>
        private class ExportModeResult : IExportModeResult
        {
            public bool Canceled { get; set; }
            public bool ExcludeShortcuts { get; set; }
            public RDMExportVersion ExportFileVersion { get; set; }
            public string FileName { get; set; }
            public bool IncludeCredentials { get; set; }
            public bool IncludeSecurityGroups { get; set; }
            public string MasterKey { get; set; }
            public bool RemoveAllFolders { get; set; }
        }

        private class SelectPMProEntry : ISelectPMProEntry
        {
            public string AccountID { get; set; }
            public string AccountName { get; set; }
            public bool Canceled { get; set; }
            public string ResourceID { get; set; }
            public string ResourceName { get; set; }
        }

        private class SelectedBeyondTrustSafePasswordResult : ISelectBeyondTrustSafePasswordResult
        {
            public bool Canceled { get; set; }
            public BeyondTrustPasswordSafeConsoleAccount Account { get; set; }
        }

        private class SelectedDaldevelHubEntry : ISelectDaldevelHubEntry
        {
            public bool Canceled { get; set; }
            public Connection SelectedEntry { get; set; }
        }

        private class GoogleDriveAuthenticationResult : IGoogleDriveAuthenticationResult
        {
            public string RefreshToken { get; set; }
            public bool Success { get; set; }
        }

        /// <summary>
        /// GoOffline and IsTwoFactor are copied from the window on the Ok and Reject paths;
        /// ValidationCode is set only for Ok.
        /// </summary>
        private class RDMS2FLoginResult : IRDMS2FLoginResult
        {
            public bool Canceled { get; set; }
            public bool GoOffline { get; set; }
            public bool IsTwoFactor { get; set; }
            public string ValidationCode { get; set; }
        }

        private class DuoAuthenticationResult : IDuoAuthenticationResult
        {
            public bool Canceled { get; set; }
            public bool IsAllowed { get; set; }
            public RDMSLoginInfo LoginInfo { get; set; }
            public string Passcode { get; set; }
        }

        private class OpenTrueKeyResult : IOpenTrueKeyResult
        {
            public bool Canceled { get; set; }
            public PasswordManagerAccess.TrueKey.Vault Vault { get; set; }
        }
    }
}

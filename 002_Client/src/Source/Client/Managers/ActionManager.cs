using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Resources;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Predefined.Plugins.Tools;
using Daldevel.RemoteDesktopManager.Business.Results;
using Client.Interfaces;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.DataSource;
using Client.Windows.Management;
using Client.Windows.Result;
using Client.Windows.Select;
using Client.Windows.TemporaryAccess;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.MySql;
using Daldevel.RemoteDesktopManager.Data.SQLServer;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers.Plugins;
using Daldevel.RemoteDesktopManager.Predefined.Plugins.Tools;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Settings;
using Daldevel.RemoteDesktopManager.Structure;
using Daldevel.Utils;
using global::RemoteDesktopManager.AddOn;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data.Hub;
using Daldevel.RemoteDesktopManager.Predefined.ConnectionType;
using Daldevel.RemoteDesktopManager.Data.Cloud;
using Daldevel.RemoteDesktopManager.Online.SDK;
using System.Collections.Concurrent;
using Client.Windows.Credentials;
using Gtk;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds no instances; every member is static and reads the current data source, engine, vault
    /// and options from other managers at call time. The same call can therefore behave differently
    /// depending on which data source, repository or private vault is active, whether the
    /// application is offline, and which entries are selected in the source passed in.
    /// </summary>
    public static class ActionManager
    {
        /// <summary>
        /// Set by QuitApplication for the length of one quit attempt and reset in its finally
        /// block. A second quit request that arrives while the confirmation or close dialogs are
        /// still open returns false at once instead of starting a nested close sequence.
        /// </summary>
        public static bool IsClosing { get; private set; }

        /// <summary>
        /// True when the user is an administrator or the private vault is current, and the active
        /// data source exists and reports support for reports. The null test on DataSource is
        /// placed before SupportReports, so a missing data source gives false instead of an
        /// exception.
        /// </summary>
        public static bool SupportPasswordAnalyzer
        {
            get { return (SecurityManager.IsAdministrator || PrivateConnectionManager.IsCurrent) && ConnectionManager.DataSource != null && ConnectionManager.DataSource.SupportReports; }
        }

        /// <summary>
        /// Starts an inline rename in the source's tree without any dialog. Nothing happens for a
        /// null source, when the root node is selected, when the selected entry (or its folder) is
        /// checked out by another user, or when a required check-out has not been done. Either of
        /// the two state conditions is enough to refuse the rename.
        /// </summary>
        public static void BeginRename(IConnectionSource source)
        {
            if (source == null)
            {
                return;
            }

            if (source.IsConnectionRootSelected)
            {
                return;
            }

            if (ConnectionStateManager.IsCheckedOutByOtherUser(source.CurrentConnectionWithGroup, false) || !ConnectionStateManager.IsRequiredCheckOutFulfilled(source.CurrentConnectionWithGroup))
            {
                return;
            }

            source.BeginRename();
        }

        /// <summary>
        /// Shows the credential picker and returns the entry the user chose, or null when the
        /// dialog ends with anything other than Accept. When no list is passed, the candidates are
        /// all entries holding credential content, taken from the private vault engine when it is
        /// current and from the data source engine otherwise.
        /// </summary>
        public static Connection BrowseCredentials(Connection[] connections = null)
        {
            CredentialSelectionWindow window;

            if (connections == null)
            {
                connections = PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.FindConnections(ConnectionContent.Credentials) : EngineCurrencyManager.DataSourceEngine.FindConnections(ConnectionContent.Credentials);
            }

            // Each sub-entry takes its parent's Group before display, so it appears under the
            // parent's folder in the picker. The lambda writes Group onto the entry object itself
            // and returns it, so the new value stays on that object after the picker closes. A
            // null list stays null and reaches the window as null.
            connections = connections?.Select(c =>
            {
                c.Group = c.IsChild ? c.Parent.Group : c.Group;
                return c;
            }).ToArray();

            window = new CredentialSelectionWindow(connections);

            try
            {
                // Run blocks until the modal dialog closes. The finally block destroys the window
                // on every path, including when Run or reading SelectedConnection throws.
                return window.Run() != (int)ResponseType.Accept ? null : window.SelectedConnection;
            }
            finally
            {
                window.Destroy();
            }
        }

        public static void BrowseHelpTypingMacro()
        {
            TrackingManager.OpenUrl("https://api.vendor.example/redirection/c8547dce-790f-4d8b-899d-11422cf4c68e");
        }

        /// <summary>
        /// Same flow as BrowseCredentials, but the candidates are entries with host content and the
        /// picker is the generic entry selector. The header title and the large host icon are set
        /// before the list is loaded into the window.
        /// </summary>
        public static Connection BrowseHosts(Connection[] connections = null)
        {
            SelectEntryWindow window;

            if (connections == null)
            {
                connections = PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.FindConnections(ConnectionContent.Host) : EngineCurrencyManager.DataSourceEngine.FindConnections(ConnectionContent.Host);
            }

            connections = connections?.Select(c =>
            {
                c.Group = c.IsChild ? c.Parent.Group : c.Group;
                return c;
            }).ToArray();

            window = new SelectEntryWindow();
            window.HeaderTitle = UIResources.gbSelectHost;
            window.HeaderImage = ImageResources.GetSvgLargeImage(SvgNames.Host);
            window.LoadConnectionList(connections);

            try
            {
                // This selector accepts with Ok rather than Accept. Any other return code,
                // including the window being closed by its frame, yields null, which the caller
                // reads as cancel.
                return window.Run() != (int)ResponseType.Ok ? null : window.SelectedConnection;
            }
            finally
            {
                window.Destroy();
            }
        }

        /// <summary>
        /// Decides whether Copy Domain is enabled. It rejects null entries, entries from an
        /// external repository, and entries whose CredentialConnectionID equals one fixed
        /// identifier string, then unsupported connection types, then entries whose credential
        /// resolver reports that it cannot copy credentials. The same opening filters appear in
        /// CanCopyOTP, CanCopyPassword and CanCopyUserName.
        /// </summary>
        public static bool CanCopyDomain(Connection currentConnection)
        {
            CredentialResolverConnectionTypeDescriptor response;
            if (currentConnection == null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(currentConnection))
            {
                return false;
            }

            // CredentialTypeManager.Find may return null. A null descriptor is treated as allowing
            // the copy; only an explicit SupportCopyCredentials of false blocks it.
            response = CredentialTypeManager.Find(currentConnection);

            if (response != null && !response.SupportCopyCredentials)
            {
                return false;
            }

            // Data entries qualify only by having a non-empty Domain or WebDomain; this branch
            // makes no permission call at all.
            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                return !string.IsNullOrEmpty(currentConnection.DataEntry.Domain) || !string.IsNullOrEmpty(currentConnection.DataEntry.WebDomain);
            }

            // For every other type the first clause is true unless the entry is a folder, a
            // document or a credential; those three fall back to the clipboard flag, edit rights
            // or password-view rights. Example: a remote session returns true here without any
            // permission call, while a credential entry with AllowClipboard false needs CanEdit or
            // CanViewPassword to pass.
            return (currentConnection.ConnectionType != ConnectionType.Group && currentConnection.ConnectionType != ConnectionType.Document && currentConnection.ConnectionType != ConnectionType.Credential) || (currentConnection.AllowClipboard || SecurityManager.CanEdit(currentConnection).Result || SecurityManager.CanViewPassword(currentConnection));
        }

        /// <summary>
        /// Multi-selection form used by CopyHostName(Connection[]). A null array is false. Types
        /// without a host (data entry, credential, tools, SSH key) are passed over, and result is
        /// overwritten by each remaining entry in turn with its external-repository test, so the
        /// last such entry in the array decides the value. An empty array, or one made only of
        /// host-less types, gives false.
        /// </summary>
        public static bool CanCopyHostName(Connection[] currentConnections)
        {
            if (currentConnections == null)
            {
                return false;
            }

            bool result = false;

            foreach (Connection currentConnection in currentConnections)
            {
                if (currentConnection.ConnectionType != ConnectionType.DataEntry && currentConnection.ConnectionType != ConnectionType.Credential && currentConnection.ConnectionType != ConnectionType.Tools && currentConnection.ConnectionType != ConnectionType.SSHKey)
                {
                    result = !currentConnection.IsExternalRepository;
                }
            }

            return result;
        }

        /// <summary>
        /// Single-entry form with the same type exclusion: null entries, host-less types (data
        /// entry, credential, tools, SSH key) and external-repository entries give false;
        /// everything else gives true.
        /// </summary>
        public static bool CanCopyHostName(Connection currentConnection)
        {
            if (currentConnection == null)
            {
                return false;
            }

            if (currentConnection.ConnectionType == ConnectionType.DataEntry || currentConnection.ConnectionType == ConnectionType.Credential || currentConnection.ConnectionType == ConnectionType.Tools || currentConnection.ConnectionType == ConnectionType.SSHKey)
            {
                return false;
            }

            return !currentConnection.IsExternalRepository;
        }

        /// <summary>
        /// Runs the opening filters shared with the other copy checks, then requires that OtpHelper
        /// reports the entry uses a one-time password. Permission is then computed twice, once for
        /// the entry itself and once for the entry that holds the OTP secret, and both results must
        /// be true.
        /// </summary>
        public static bool CanCopyOTP(Connection currentConnection)
        {
            CredentialResolverConnectionTypeDescriptor response;

            if (currentConnection == null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return false;
            }

            response = CredentialTypeManager.Find(currentConnection);

            if (response != null && !response.SupportCopyCredentials)
            {
                return false;
            }

            if (!OtpHelper.UsesOTP(currentConnection, false))
            {
                return false;
            }

            // The three clauses are OR'ed: the clipboard flag alone is enough; otherwise execute
            // rights or password-view rights granted by the security role are needed.
            bool result = currentConnection.AllowClipboard || SecurityRoleManager.CanExecute(currentConnection, false) || SecurityRoleManager.CanViewPassword(currentConnection);
            // GetLinkedOTPEntry may return the entry itself, a different entry or null; the
            // branches below handle those three cases.
            Connection linkedOTPEntry = OtpHelper.GetLinkedOTPEntry(currentConnection, true);
            bool otpResult = false;

            if (linkedOTPEntry != null)
            {
                // When the link points back to the same object, the entry's own result is reused
                // instead of querying the role manager a second time.
                if (linkedOTPEntry == currentConnection)
                {
                    otpResult = result;
                }
                else
                {
                    otpResult = linkedOTPEntry.AllowClipboard || SecurityRoleManager.CanExecute(linkedOTPEntry, false) || SecurityRoleManager.CanViewPassword(linkedOTPEntry);
                }
            }
            else
            {
                // this is for the private linker for instance
                otpResult = result;
            }

            // Example: an entry allowed only through AllowClipboard, linked to an OTP entry with
            // no clipboard flag, no execute right and no view right, gives true && false, so Copy
            // OTP stays disabled.
            return result && otpResult;
        }

        /// <summary>
        /// Decides whether Copy Password is enabled. Unlike CanCopyDomain and CanCopyUserName it
        /// does not call ConnectionTypeService.IsSupported; CopyPassword makes that check itself
        /// right after calling this method.
        /// </summary>
        public static bool CanCopyPassword(Connection currentConnection)
        {
            CredentialResolverConnectionTypeDescriptor response;
            if (currentConnection == null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return false;
            }

            response = CredentialTypeManager.Find(currentConnection);

            if (response != null && !response.SupportCopyCredentials)
            {
                return false;
            }

            // For data entries the result depends on the first matching sub-type in this order:
            // web browser, user name/password, e-mail, Wi-Fi. Each branch needs password-view
            // rights plus at least one stored secret. An entry whose first matching type has no
            // password returns false even when a later type would have one.
            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                DataEntryConnection dataEntry = currentConnection.DataEntry;

                if (dataEntry.HasType(DataEntryConnectionType.WebBrowser))
                {
                    // A web entry counts as having a password when it stores one directly, or
                    // links a credential entry or a personal credential by ID. When the web
                    // password is marked administrator-only, the user must also be an
                    // administrator.
                    return SecurityManager.CanViewPassword(currentConnection) && (!string.IsNullOrEmpty(dataEntry.WebPassword) || !string.IsNullOrEmpty(dataEntry.CredentialConnectionID) || !string.IsNullOrEmpty((dataEntry.PersonalConnectionID))) && (!dataEntry.WebPasswordForAdministrator || SecurityManager.IsAdministrator);
                }

                if (dataEntry.HasType(DataEntryConnectionType.UserNamePassword))
                {
                    // Same rule for user name/password entries: view rights, a non-empty Password,
                    // and the administrator-only flag satisfied.
                    return SecurityManager.CanViewPassword(currentConnection) && !string.IsNullOrEmpty(dataEntry.Password) && (!dataEntry.PasswordForAdministrator || SecurityManager.IsAdministrator);
                }

                if (dataEntry.HasType(DataEntryConnectionType.EMail))
                {
                    // E-mail entries pass when any of the POP3, IMAP or SMTP passwords is set.
                    return SecurityManager.CanViewPassword(currentConnection) && (!string.IsNullOrEmpty(dataEntry.EmailPOP3Password) || !string.IsNullOrEmpty(dataEntry.EmailIMAPPassword) || !string.IsNullOrEmpty(dataEntry.EmailSMTPPassword));
                }

                // A data entry that is none of the earlier types must be Wi-Fi with a network or
                // base-station password; anything else falls through to false.
                return dataEntry.HasType(DataEntryConnectionType.Wifi) && SecurityManager.CanViewPassword(currentConnection) && (!string.IsNullOrEmpty(dataEntry.WifiWirelessNetworkPassword) || !string.IsNullOrEmpty(dataEntry.WifiBaseStationPassword));
            }

            // Non-data entries need only the clipboard flag or password-view rights; no check is
            // made that a password actually exists on the entry.
            return currentConnection.AllowClipboard || SecurityManager.CanViewPassword(currentConnection);
        }
        
        /// <summary>
        /// Data entries qualify only when they are of the software type and hold a serial, with no
        /// permission call on that path. Other types rely on the clipboard flag or on
        /// AllowRevealPassword.
        /// </summary>
        public static bool CanCopySerial(Connection currentConnection)
        {
            if (currentConnection == null || currentConnection.IsExternalRepository)
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(currentConnection))
            {
                return false;
            }

            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                DataEntryConnection dataEntry = currentConnection.DataEntry;
                return dataEntry.HasType(DataEntryConnectionType.Software) && !string.IsNullOrEmpty(dataEntry.SoftwareSerial);
            }

            return currentConnection.AllowClipboard || SecurityManager.AllowRevealPassword(currentConnection);
        }

        /// <summary>
        /// Credentials, tools and SSH keys have no URL to copy. Every other supported, non-external
        /// entry, including data entries and folders, returns true.
        /// </summary>
        public static bool CanCopyUrl(Connection currentConnection)
        {
            if (currentConnection == null || currentConnection.IsExternalRepository)
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(currentConnection))
            {
                return false;
            }

            if (currentConnection.ConnectionType == ConnectionType.Credential || currentConnection.ConnectionType == ConnectionType.Tools || currentConnection.ConnectionType == ConnectionType.SSHKey)
            {
                return false;
            }

            return true;
        }

        public static void CollapseAll(ITreeConnectionSource owner)
        {
            if (owner != null)
            {
                owner.CollapseAll();
            }
        }

        /// <summary>
        /// Copies the URL produced by ExtractUrl(true) once CanCopyUrl and ProcessStatus pass. The
        /// tray notification appears only when ClipboardManager reports success; a failed copy ends
        /// without any message.
        /// </summary>
        public static void CopyUrl(Connection connection)
        {
            if (!CanCopyUrl(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            if (ClipboardManager.Copy(connection.ExtractUrl(true)))
            {
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UrlWasCopiedInTheClipboard, ImageResources.RibbonCopyUrlLarge);
            }
        }

        /// <summary>
        /// Mirrors CanCopyDomain for its opening filters and its rule for non-data entries. Data
        /// entries check sub-types in order: a web entry needs WebUserName, a user name/password
        /// entry needs UserName, and anything else must be an e-mail entry with an address.
        /// </summary>
        public static bool CanCopyUserName(Connection currentConnection)
        {
            CredentialResolverConnectionTypeDescriptor response;
            if (currentConnection == null || currentConnection.IsExternalRepository || currentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
            {
                return false;
            }

            if (!ConnectionTypeService.IsSupported(currentConnection))
            {
                return false;
            }

            response = CredentialTypeManager.Find(currentConnection);

            if (response != null && !response.SupportCopyCredentials)
            {
                return false;
            }

            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                DataEntryConnection dataEntry = currentConnection.DataEntry;

                if (dataEntry.HasType(DataEntryConnectionType.WebBrowser))
                {
                    return !string.IsNullOrEmpty(dataEntry.WebUserName);
                }

                if (dataEntry.HasType(DataEntryConnectionType.UserNamePassword))
                {
                    return !string.IsNullOrEmpty(dataEntry.UserName);
                }

                return dataEntry.HasType(DataEntryConnectionType.EMail) && !string.IsNullOrEmpty(dataEntry.Email);
            }

            // Folders, documents and credentials need the clipboard flag, edit rights or view
            // rights; every other type returns true from the first clause.
            return (currentConnection.ConnectionType != ConnectionType.Group && currentConnection.ConnectionType != ConnectionType.Document && currentConnection.ConnectionType != ConnectionType.Credential) || (currentConnection.AllowClipboard || SecurityManager.CanEdit(currentConnection).Result || SecurityManager.CanViewPassword(currentConnection));
        }

        /// <summary>
        /// Used both for the View Password command and for export filtering.
        /// checkSupportCopyCredentials lets callers such as the export methods skip the
        /// credential-resolver gate, which otherwise refuses when the resolver does not support
        /// copying credentials.
        /// </summary>
        public static bool CanViewPassword(Connection currentConnection, bool checkSupportCopyCredentials = true)
        {
            if (currentConnection == null || currentConnection.IsExternalRepository)
            {
                return false;
            }

            if (checkSupportCopyCredentials)
            {
                CredentialResolverConnectionTypeDescriptor response = CredentialTypeManager.Find(currentConnection);

                if (response != null && !response.SupportCopyCredentials)
                {
                    return false;
                }
            }

            // For data entries the security role is consulted first and a refusal is logged at
            // debug level, so the later SecurityManager checks are never reached for an entry the
            // role forbids.
            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                DataEntryConnection dataEntry = currentConnection.DataEntry;

                if (!SecurityRoleManager.CanViewPassword(currentConnection))
                {
                    LogManager.LogDebug("SecurityRoleManager.CanViewPassword returned false");
                    return false;
                }

                // For web and user name/password entries, SecurityManager view rights alone are
                // enough. Without them the entry still passes when it holds a non-empty password
                // that is not restricted to administrators, or the user is an administrator.
                if (dataEntry.HasType(DataEntryConnectionType.WebBrowser))
                {
                    if (SecurityManager.CanViewPassword(currentConnection))
                    {
                        return true;
                    }

                    return !string.IsNullOrEmpty(dataEntry.WebPassword) && (!dataEntry.WebPasswordForAdministrator || SecurityManager.IsAdministrator);
                }

                if (dataEntry.HasType(DataEntryConnectionType.UserNamePassword))
                {
                    if (SecurityManager.CanViewPassword(currentConnection))
                    {
                        return true;
                    }

                    return !string.IsNullOrEmpty(dataEntry.Password) && (!dataEntry.PasswordForAdministrator || SecurityManager.IsAdministrator);
                }

                // E-mail and Wi-Fi entries need only a stored password here; the role check above
                // has already passed for them.
                if (dataEntry.HasType(DataEntryConnectionType.EMail))
                {
                    return !string.IsNullOrEmpty(dataEntry.EmailPOP3Password) || !string.IsNullOrEmpty(dataEntry.EmailIMAPPassword) || !string.IsNullOrEmpty(dataEntry.EmailSMTPPassword);
                }

                return dataEntry.HasType(DataEntryConnectionType.Wifi) && (!string.IsNullOrEmpty(dataEntry.WifiWirelessNetworkPassword) || !string.IsNullOrEmpty(dataEntry.WifiBaseStationPassword));
            }

            // Non-data entries depend only on SecurityManager.CanViewPassword.
            return SecurityManager.CanViewPassword(currentConnection);
        }

        /// <summary>
        /// Shows the repository picker with the current repository preselected and switches by ID
        /// when the window returns a repository; a null result leaves the current repository in
        /// place.
        /// </summary>
        public static void ChangeCurrentRepository()
        {
            RepositoryEntity newRepository = SelectRepository(RepositoryManager.Repository);

            if (newRepository != null)
            {
                RepositoryManager.ChangeRepository(newRepository.ID);
            }
        }

        /// <summary>
        /// Works only for the online drive data source type; any other type, or null, reports that
        /// the offline cache could not be cleared. Deletion goes through the retrying private
        /// overload, and the stored file date is reset afterwards whichever message was shown.
        /// </summary>
        public static void DeleteOnlineDriveFile(BaseConnectionDataSource baseConnectionDataSource)
        {
            var dataSrc = baseConnectionDataSource as DaldevelOnlineDriveConnectionDataSource;

            if (dataSrc == null)
            {
                UIManager.ShowMessage(MsgResources.TheOfflineCacheCouldNotBeCleared);
                return;
            }

            UIManager.ShowMessage(DeleteOnlineDriveFile(dataSrc.FullFileName) ? MsgResources.TheOfflineCacheWasSuccessfullyCleared : MsgResources.TheOfflineCacheCouldNotBeCleared);
            dataSrc.ResetFileDateTime();
        }

        /// <summary>
        /// Runs the quick connect dialog, destroys it in finally, then refreshes the main window's
        /// control states. If Run throws, the exception leaves the method after Destroy and the
        /// control-state refresh does not run.
        /// </summary>
        public static void ShowQuickConnect()
        {
            QuickConnectWindow frm = new QuickConnectWindow();
            try
            {
                frm.Run();
            }
            finally
            {
                frm.Destroy();
            }
            UIManager.FrmMain.SetControlStates();
        }

        /// <summary>
        /// With redirect true the download page opens through TrackingManager and any exception
        /// from that call is discarded. Otherwise the asynchronous update check is started and this
        /// method returns without waiting for its result.
        /// </summary>
        public static void CheckForUpdate(bool redirect)
        {
            if (redirect)
            {
                try
                {
                    TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteDownload, TrackingManager.CampaignCheckUpdate);
                }
                catch
                {
                }
            }
            else
            {
                UpdateService.CheckForUpdateAsync(false, false);
            }
        }

        /// <summary>
        /// Checks in each selected entry that the current user holds, or, for a single selection,
        /// any entry when the user has the force check-in right. Sub-entries are checked in through
        /// their parent, matching CheckOut, which records state on the root entry.
        /// </summary>
        public static void CheckIn(IConnectionSource source)
        {
            if (source == null)
            {
                return;
            }

            if (!ConnectionStateManager.IsSupported)
            {
                return;
            }

            if (source.CurrentConnections.Length == 0)
            {
                return;
            }

            bool refreshView = false;

            foreach (Connection connection in source.CurrentConnections)
            {
                // The force right applies only when exactly one entry is selected, so a
                // multi-selection checks in only entries held by the current user.
                if (ConnectionStateManager.IsCheckOutFromCurrentUser(connection) || (SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ForceCheckIn) && source.CurrentConnections.Length == 1))
                {
                    Connection connectionMain = connection;

                    if (connection.IsChild)
                    {
                        connectionMain = connection.Parent;
                    }

                    // CheckIn reports whether the state changed. Logging and the recent-list
                    // update happen only on success, and only a single selection is added to the
                    // recent list.
                    if (ConnectionManager.DataSource.State.CheckIn(connectionMain.ID))
                    {
                        LogManager.LogConnectionCheckedIn(connectionMain);

                        if (source.CurrentConnections.Length == 1)
                        {
                            MRUConnectionManager.Add(connectionMain);
                        }
                    }

                    // refreshView is set even when CheckIn returned false, so the state cache and
                    // the view reload after any attempted check-in.
                    refreshView = true;
                }
            }

            if (refreshView)
            {
                ConnectionStateManager.RefreshConnectionStates();
                UIManager.RefreshView();
            }
        }

        /// <summary>
        /// Lower-level check-in used after copy, view and close actions. Administrators may check
        /// in entries held by anyone. With isAutomaticCheckIn true, nothing happens while the entry
        /// or any of its sub-connections is still open, so an entry in use by an open session stays
        /// checked out.
        /// </summary>
        public static void CheckIn(Connection connection, bool isAutomaticCheckIn)
        {
            if (connection == null)
            {
                return;
            }

            if (!ConnectionStateManager.IsSupported)
            {
                return;
            }

            bool isOpenedConnection = true;

            // Children are replaced by their parent before any test, matching how CheckOut records
            // state.
            if (connection.IsChild)
            {
                connection = connection.Parent;
            }

            if (isAutomaticCheckIn)
            {
                isOpenedConnection = !OpenedConnectionManager.HasOpenedSubConnection(connection) && !OpenedConnectionManager.IsOpened(connection, false);
            }

            if ((ConnectionStateManager.IsCheckOutFromCurrentUser(connection) || SecurityManager.IsAdministrator) && isOpenedConnection)
            {
                // This path writes through DataSourceService and does not refresh the state cache
                // or the view.
                DataSourceService.DataSource.State.CheckIn(connection.ID);
                LogManager.LogConnectionCheckedIn(connection);
            }
        }

        /// <summary>
        /// Called for an entry that is closing. It may check in two things: the entry itself
        /// (through its parent when it is a child) and the credential entry it inherits, each only
        /// when set for automatic check-out and belonging to the active data source.
        /// </summary>
        public static void CheckInAutomaticallyOnClose(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            Connection connectionToCheckForCheckIn = connection;

            if (connectionToCheckForCheckIn.IsChild)
            {
                connectionToCheckForCheckIn = connectionToCheckForCheckIn.Parent;
            }

            if (ConnectionStateManager.ConnectionStateInformations != null)
            {
                // The state list must contain a record whose ConnectionID matches the root entry
                // before the automatic check-in is attempted; when the list is null this part is
                // skipped and only the inherited credential is examined.
                if (ConnectionStateManager.ConnectionStateInformations.Where(c => c.ConnectionID == connectionToCheckForCheckIn.ID).Select(d => d.State == ConnectionStateType.CheckedOut).ToArray().Length > 0)
                {
                    if (ConnectionStateManager.IsAutomaticCheckOut(connection) && DataSourceService.DataSource.ID == connection.DataSourceID)
                    {
                        CheckIn(connection, true);
                    }
                }
            }

            // The inherited credential is checked in only when no other open session still uses
            // it; releasing it on the first close would leave the remaining sessions with a
            // credential no longer checked out.
            Connection inheritedCredential = CredentialTypeManager.GetInheritedCredentialConnection(connection);
            if (inheritedCredential != null && ConnectionStateManager.IsAutomaticCheckOut(inheritedCredential) && DataSourceService.DataSource.ID == inheritedCredential.DataSourceID)
            {
                // loop all the opened connection, of same datasource and datatype Credential and same id, if found skip
                bool checkForCheckIn = true;
                // Each open session is resolved to the engine's instance by ID and its inherited
                // credential compared by reference with this one. The closing entry is excluded by
                // ID, so it does not block its own credential's check-in.
                foreach (OpenedConnection openedConnection in OpenedConnectionManager.OpenedConnections)
                {
                    // The connection is cloned, so we cannot check by object.
                    Connection connectionToCheckInherited = EngineCurrencyManager.DataSourceEngine.FindConnection(openedConnection.ConnectionID);

                    if (connectionToCheckInherited != null)
                    {
                        Connection openInheritedCredential = CredentialTypeManager.GetInheritedCredentialConnection(connectionToCheckInherited);

                        if (openInheritedCredential != null && openInheritedCredential == inheritedCredential && openedConnection.ConnectionID != connection.ID)
                        {
                            checkForCheckIn = false;
                        }
                    }
                }

                if (checkForCheckIn)
                {
                    // Administrators may check in a credential held by another user. CheckIn
                    // repeats the open-session test because it is called with isAutomaticCheckIn
                    // true.
                    if (ConnectionStateManager.IsCheckOutFromCurrentUser(inheritedCredential) || SecurityManager.IsAdministrator)
                    {
                        CheckIn(inheritedCredential, true);
                    }
                }
            }
        }

        /// <summary>
        /// Checks out every selected entry that still exists in the data source engine, asking once
        /// for a comment and expiry when any of them requires it. Check-out is applied to the root
        /// entry, so selecting a sub-connection locks its parent and all siblings, which the user
        /// must confirm first.
        /// </summary>
        public static void CheckOut(IConnectionSource source)
        {
            if (source == null)
            {
                return;
            }

            if (!ConnectionStateManager.IsSupported)
            {
                return;
            }

            List<Connection> newConnectionsList = new List<Connection>();

            // Entries not found in the data source engine are dropped. The list keeps the selected
            // objects themselves, not the engine's copies found by the lookup.
            foreach (Connection curconnection in source.CurrentConnections)
            {
                Connection connection = EngineCurrencyManager.DataSourceEngine.FindConnection(curconnection.ID);
                if (connection != null)
                {
                    newConnectionsList.Add(curconnection);
                }
            }

            if (newConnectionsList.Count > 0)
            {
                //ask about subconnections
                if (newConnectionsList.Where(c => c.IsChild).ToList().Count > 0)
                {
                    if (UIManager.ShowYesNoQuestionMessage(MsgResources.SelectingASubConnectionForCheckOutWillCheckOutItsParentAndAllOfItsSubConnectionsDoYouWantToContinue) != DialogResult.Yes)
                    {
                        return;
                    }
                }

                // A single prompt covers the whole selection: if any entry requires a comment, the
                // comment and expiry typed once are applied to every entry checked out below.
                bool showCommentPrompt = false;

                foreach (Connection connection in newConnectionsList)
                {
                    if (ConnectionStateManager.IsCheckOutCommentRequired(connection))
                    {
                        showCommentPrompt = true;
                        break;
                    }
                }

                DateTime? expirationTimeUtc = null;
                string comment = string.Empty;

                if (showCommentPrompt)
                {
                    CheckOutSettingsPromptWindow window = new CheckOutSettingsPromptWindow(source.CurrentConnection);

                    try
                    {
                        if (window.Run() != (int)ResponseType.Ok)
                        {
                            return;
                        }

                        // ExpirationMinutes of zero or less means no expiry, so expirationTimeUtc
                        // stays null. Example: 90 entered at 14:00 UTC stores an expiry of 15:30
                        // UTC.
                        if (window.ExpirationMinutes > 0)
                        {
                            expirationTimeUtc = DateTime.UtcNow.AddMinutes((double)window.ExpirationMinutes);
                        }

                        comment = window.Comment;
                    }
                    finally
                    {
                        window.Destroy();
                    }
                }
                else if (ConnectionManager.DataSourceSettings.IsAutoCheckIn)
                {
                    expirationTimeUtc = DateTime.UtcNow.AddMinutes(ConnectionManager.DataSourceSettings.AutoCheckInAfter);
                }

                foreach (Connection connection in newConnectionsList)
                {
                    //always find the root connection for checkin and checkout 
                    Connection rootConnection = connection;
                    if (connection.IsChild)
                    {
                        rootConnection = connection.Parent;
                    }

                    // Two sub-connections of one parent both map to that parent. The second
                    // iteration finds the parent already checked out, because GetCheckOut no
                    // longer returns null, and skips it.
                    if (ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(rootConnection) && !ConnectionStateManager.IsNotSupportedCheckOut(rootConnection))
                    {
                        // Execute only if this is not checked out by another user.
                        if (ConnectionManager.DataSource.State.GetCheckOut(rootConnection.ID.ToString(), true) == null)
                        {
                            ConnectionManager.DataSource.State.CheckOut(rootConnection, comment, expirationTimeUtc);
                            LogManager.LogConnectionCheckedOut(rootConnection, comment, expirationTimeUtc);

                            // The recent-list update happens only when a single entry was
                            // selected, as in CheckIn.
                            if (newConnectionsList.Count == 1)
                            {
                                MRUConnectionManager.Add(rootConnection);
                            }
                        }
                    }
                }
            }

            // The state cache and view refresh even when the selection was empty or nothing could
            // be checked out; only the cancel paths above return before this.
            ConnectionStateManager.RefreshConnectionStates();
            UIManager.RefreshView();
        }

        /// <summary>
        /// Single-entry check-out used while opening or acting on an entry. It throws
        /// UserCancelConnectionException when the user declines the sub-connection prompt, or
        /// cancels the comment prompt for an entry whose check-out is required, so the calling
        /// action stops. Cancelling an optional comment prompt returns without checking out.
        /// </summary>
        public static void CheckOut(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID) == null)
            {
                return;
            }

            if (!ConnectionStateManager.IsSupported)
            {
                return;
            }

            if (!ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(connection) || ConnectionStateManager.IsNotSupportedCheckOut(connection))
            {
                return;
            }

            if (!ConnectionStateManager.IsConnetionTypeAllowedForCheckOut(connection) || ConnectionStateManager.IsNotSupportedCheckOut(connection))
            {
                return;
            }

            if (connection.IsChild)
            {
                //ask subconnections
                if (UIManager.ShowYesNoQuestionMessage(MsgResources.SelectingASubConnectionForCheckOutWillCheckOutItsParentAndAllOfItsSubConnectionsDoYouWantToContinue) != DialogResult.Yes)
                {
                    throw new UserCancelConnectionException();
                }

                // Apply to parent only.
                connection = connection.Parent;
            }

            // The comment prompt appears only when the entry has no existing check-out and the
            // data source requires a comment; otherwise the expiry may still come from the
            // automatic check-in setting.
            ConnectionStateInformationDetail checkOut = ConnectionManager.DataSource.State.GetCheckOut(connection.ID.ToString(), true);
            string comment = string.Empty;
            DateTime? expirationTimeUtc = null;

            if (checkOut == null && ConnectionStateManager.IsCheckOutCommentRequired(connection))
            {
                CheckOutSettingsPromptWindow window = new CheckOutSettingsPromptWindow(connection);

                // This window is not wrapped in try/finally; Destroy is called explicitly on both
                // the cancel and the success path.
                if (window.Run() != (int)ResponseType.Ok)
                {
                    window.Destroy();

                    if (ConnectionStateManager.IsCheckOutRequired(connection))
                    {
                        throw new UserCancelConnectionException();
                    }

                    return;
                }

                // Same expiry rule as the selection form: zero or less keeps expirationTimeUtc
                // null.
                if (window.ExpirationMinutes > 0)
                {
                    expirationTimeUtc = DateTime.UtcNow.AddMinutes((double)window.ExpirationMinutes);
                }

                comment = window.Comment;
                window.Destroy();
            }
            else if (ConnectionManager.DataSourceSettings.IsAutoCheckIn)
            {
                expirationTimeUtc = DateTime.UtcNow.AddMinutes(ConnectionManager.DataSourceSettings.AutoCheckInAfter);
            }

            // After the state change the entry goes to the recent list and the state cache,
            // dashboard and tree are refreshed, in that order.
            ConnectionManager.DataSource.State.CheckOut(connection, comment, expirationTimeUtc);
            LogManager.LogConnectionCheckedOut(connection, comment, expirationTimeUtc);
            MRUConnectionManager.Add(connection);
            ConnectionStateManager.RefreshConnectionStates();
            UIManager.FrmMain.RefreshDashboard();
            UIManager.RefreshView();
        }

        /// <summary>
        /// Dispatches to the data-entry or the generic domain copier. A
        /// UserCancelConnectionException escaping them is logged at debug level and not rethrown.
        /// </summary>
        public static void CopyDomain(Connection connection)
        {
            if (!CanCopyDomain(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            try
            {
                if (connection.ConnectionType == ConnectionType.DataEntry)
                {
                    CopyDataEntryDomain(connection);
                    return;
                }

                CopyConnectionDomain(connection);
            }
            catch (UserCancelConnectionException ucce)
            {
                LogManager.LogDebug(ucce);
            }
        }

        /// <summary>
        /// Joins the host names of all qualifying selected entries, one per line, and copies the
        /// result. Entries whose status check fails or whose host name is empty are left out
        /// without a message.
        /// </summary>
        public static bool CopyHostName(Connection[] connections)
        {
            if (!CanCopyHostName(connections))
            {
                return false;
            }

            string result = string.Empty;
            string separator = string.Empty;
            foreach (Connection connection in connections)
            {
                if (connection.ConnectionType != ConnectionType.DataEntry && connection.ConnectionType != ConnectionType.Credential && connection.ConnectionType != ConnectionType.Tools && connection.ConnectionType != ConnectionType.SSHKey)
                {
                    if (!ConnectionStatusUIManager.ProcessStatus(connection))
                    {
                        continue;
                    }

                    string hostName = connection.ExtractHostName(false);
                    if (!string.IsNullOrEmpty(hostName))
                    {
                        // The separator starts empty and becomes a newline after the first name,
                        // so there is no leading or trailing newline: hosts a and b give a,
                        // newline, b.
                        result += separator + hostName;
                        separator = Environment.NewLine;
                    }
                }
            }

            // An empty result is still handed to the clipboard. If that copy succeeds, the
            // single-host notice is shown and the method returns false because the result is
            // empty.
            if (ClipboardManager.Copy(result))
            {
                // A newline in the result means two or more hosts were copied, which selects the
                // plural notification.
                if (result.Contains(Environment.NewLine))
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.HostNamesWereCopiedInTheClipboard, ImageResources.RibbonCopyUrlLarge);
                }
                else
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.HostNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUrlLarge);
                }
            }
            else
            {
                return false;
            }

            return !string.IsNullOrEmpty(result);
        }

        /// <summary>
        /// Generates the current one-time code for the entry and copies it with the secure
        /// clipboard copy. The audit comment is requested before ProcessStatus, so the comment
        /// prompt and the status dialog appear in that order.
        /// </summary>
        public static void CopyOTP(Connection connection)
        {
            if (!CanCopyOTP(connection))
            {
                return;
            }

            OpenSessionComment message = ConnectionManager.GetMessagePasswordViewed(connection);

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return;
            }

            // Generate returns null when there is nothing to generate, which shows an
            // informational message. A non-success status, an empty code or the literal code 0
            // count as failure.
            OtpResult otpResult = OtpHelper.Generate(connection, true);

            if (otpResult == null)
            {
                UIManager.ShowMessage(MsgResources.NoOTPToCopyToTheClipboard);
            }
            else if (otpResult.Status != OTPResultStatus.Success || string.IsNullOrEmpty(otpResult.Code) || otpResult.Code == "0")
            {
                // A timeout shows no dialog; any other failure status shows the status-specific
                // error text from OtpHelper.
                if (otpResult.Status != OTPResultStatus.Timeout)
                {
                    UIManager.ShowErrorMessage(OtpHelper.GetErrorMessage(otpResult.Status));
                }
            }
            else
            {
                if (ClipboardManager.CopySecure(otpResult.Code, false))
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.OneTimePasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);

                    // The copy is recorded against the entry only after the secure clipboard copy
                    // succeeded.
                    DataEntryConnectionTypeManager.TouchCopyOneTimePassword(connection, message);
                }
            }

            // Reached on every path past ProcessStatus, including failures, so an entry checked
            // out automatically for this action is released again.
            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Folder, credential and data entries go through DoCopyEntryPassword, which resolves
        /// credential entries through their resolver; every other type uses the connection's own
        /// ExtractPassword path. A cancel exception from either is logged and swallowed.
        /// </summary>
        public static void CopyPassword(Connection connection)
        {
            if (!CanCopyPassword(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            try
            {
                switch (connection.ConnectionType)
                {
                    case ConnectionType.Group:
                    case ConnectionType.Credential:
                    case ConnectionType.DataEntry:
                        DoCopyEntryPassword(connection);
                        break;
                    default:
                        CopyConnectionPassword(connection);
                        break;
                }
            }
            catch (UserCancelConnectionException ucce)
            {
                LogManager.LogDebug(ucce);
            }
        }

        /// <summary>
        /// Data entries use CopyDataEntryUserName; every other type goes to CopyConnectionUserName,
        /// which resolves credential entries itself.
        /// </summary>
        public static void CopyUserName(Connection connection)
        {
            if (!CanCopyUserName(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            try
            {
                if (connection.ConnectionType == ConnectionType.DataEntry)
                {
                    CopyDataEntryUserName(connection);
                    return;
                }

                CopyConnectionUserName(connection);
            }
            catch (UserCancelConnectionException ucce)
            {
                LogManager.LogDebug(ucce);
            }
        }

        /// <summary>
        /// Runs when either part can be copied, so an entry with a user name but no copyable
        /// password still proceeds. Folders and credentials, data entries, and other types each use
        /// their own helper, which copies both values as one two-item secure clipboard payload.
        /// </summary>
        public static void CopyUserNameAndPassword(Connection connection)
        {
            if (!CanCopyUserName(connection) && !CanCopyPassword(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            try
            {
                switch (connection.ConnectionType)
                {
                    case ConnectionType.Group:
                    case ConnectionType.Credential:
                        CopyEntryUserNameAndPassword(connection);
                        break;
                    case ConnectionType.DataEntry:
                        CopyDataEntryUserNameAndPassword(connection);
                        break;
                    default:
                        CopyConnectionUserNamePassword(connection);
                        break;
                }
            }
            catch (UserCancelConnectionException ucce)
            {
                LogManager.LogDebug(ucce);
            }
        }

        public static void CreateRDMOAccount()
        {
            TrackingManager.OpenUrl("https://vendor.example/cloud/account/create");
        }

        public static void ForgotRDMOPassword()
        {
            TrackingManager.OpenUrl("https://login.vendor.example");
        }

        /// <summary>
        /// Opens security management on the licenses page. With licensesOnly true the selectable
        /// modes are limited to that page alone; otherwise no mode list is passed. licenseID is
        /// forwarded as given.
        /// </summary>
        public static void ManageLicenses(bool licensesOnly = false, string licenseID = null)
        {
            ShowSecurityManagement(SecurityManagementOpenMode.Licenses, licensesOnly ? new[] { SecurityManagementOpenMode.Licenses } : null, licenseID);
        }

        // Sometimes the passwords haven't been resolved
        // and value contains the key of a password from the account store
        // we resolves the value this way if it's unresolved
        public static string ResolveSensitiveOrPassword(string value)
        {
            return DataSourceManager.ResolveSensitiveOrPassword(value);
        }

        public static string ResolveSensitiveOrPassword(Connection connectionToResolve, string value)
        {
            return DataSourceManager.ResolveSensitiveOrPassword(connectionToResolve, value);
        }

        public static void ResolveSensitives(Connection connectionToResolve)
        {
            DataSourceManager.ResolveSensitives(connectionToResolve);
        }

        /// <summary>
        /// Sensitive fields are resolved before passwords, both by DataSourceManager.
        /// </summary>
        public static void ResolveSensitivesAndPasswords(Connection connectionToResolve)
        {
            DataSourceManager.ResolveSensitives(connectionToResolve);
            DataSourceManager.ResolvePasswords(connectionToResolve);
        }

        /// <summary>
        /// Resolves each entry in array order while the wait indicator is shown, and hides the
        /// indicator after the loop.
        /// </summary>
        public static void ResolveSensitivesAndPasswords(Connection[] connections)
        {
            UIManager.ShowWaitProgress(MsgResources.ResolvingCredentials);

            foreach (Connection connection in connections)
            {
                DataSourceManager.ResolveSensitives(connection);
                DataSourceManager.ResolvePasswords(connection);
            }

            UIManager.HideWaitProgress();
        }

        /// <summary>
        /// Routes by type. Data entries go through ExecuteEntry in view-password mode, so they get
        /// the temporary access check and preparation first. One-time-password credentials open the
        /// code viewer, and everything else shows the resolved credentials.
        /// </summary>
        public static void ViewPassword(Connection currentConnection)
        {
            if (currentConnection == null)
            {
                return;
            }

            if (currentConnection.ConnectionType == ConnectionType.DataEntry)
            {
                ExecuteEntry(currentConnection, OpenConnectionMode.ViewPassword);
            }
            else if (currentConnection.ConnectionType == ConnectionType.Credential && currentConnection.Credentials.CredentialType == CredentialResolverConnectionType.OneTimePassword)
            {
                ViewOTPPassword(currentConnection);
            }
            else
            {
                ViewCredentialPassword(currentConnection);
            }
        }

        /// <summary>
        /// Contact entries open in the embedded read-only view without an audit prompt; any other
        /// entry shows its contact window modally.
        /// </summary>
        public static void ViewContact(Connection currentConnection)
        {
            if (currentConnection.ConnectionType == ConnectionType.Contact)
            {
                DoEntryView(currentConnection, null);
            }
            else
            { 
                ConnectionViewContactWindow window = new ConnectionViewContactWindow(currentConnection);
                window.Run();
                window.Destroy();
            }
        }

        /// <summary>
        /// Shows user name, domain and password in a modal window after the permission,
        /// audit-comment and status checks. An entry that was checked out automatically is checked
        /// in after the window closes.
        /// </summary>
        public static void ViewCredentialPassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            // Refused with a hint naming the allow-clipboard setting when neither that flag nor
            // view rights are present.
            if (!connection.AllowClipboard && !SecurityManager.CanViewPassword(connection))
            {
                UIManager.ShowWarningMessage(String.Format(MsgResources.EnableViewThePassword, UIResources.lblAllowClipboardPassword));
                return;
            }

            OpenSessionComment message;

            try
            {
                // A cancelled audit comment ends the action quietly, before the status check.
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return;
            }

            // overridePermission lets ExtractCredentials return the password when the role grants
            // view rights, the entry allows the view action, or the credential type is
            // Credential1Password.
            bool overridePermission = SecurityRoleManager.CanViewPassword(connection) || connection.AllowViewPasswordAction || connection.Credentials.CredentialType == CredentialResolverConnectionType.Credential1Password;

            try
            {
                CredentialInfo info = connection.ExtractCredentials(true, overridePermission);

                if (info != null)
                {
                    // The view is recorded only when a password was actually extracted; an empty
                    // password still opens the window but is not recorded.
                    if (!string.IsNullOrEmpty(info.Password))
                    {
                        DataEntryConnectionTypeService.TouchViewPassword(connection, message);
                    }

                    ViewPasswordWindow window = new ViewPasswordWindow(connection, info.UserName, info.Domain, info.Password, message);

                    try
                    {
                        window.Run();
                    }
                    finally
                    {
                        window.Destroy();
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Private variant used by ExecuteEntry's view-password mode for data, credential and
        /// folder entries. It differs from ViewCredentialPassword by enforcing the
        /// administrator-only password flag and by passing only AllowViewPasswordAction as the
        /// override to ExtractCredentials.
        /// </summary>
        static void ViewEntryPassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.DataEntry && connection.ConnectionType != ConnectionType.Credential && connection.ConnectionType != ConnectionType.Group)
            {
                return;
            }

            OpenSessionComment message;
            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return;
            }

            // An administrator-only data-entry password is refused with a warning before any
            // credentials are extracted.
            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !SecurityManager.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return;
            }

            try
            {
                CredentialInfo info = connection.ExtractCredentials(true, connection.AllowViewPasswordAction);

                if (info != null)
                {
                    if (!string.IsNullOrEmpty(info.Password))
                    {
                        DataEntryConnectionTypeService.TouchViewPassword(connection, message);
                    }

                    ViewPasswordWindow window = new ViewPasswordWindow(connection, info.UserName, info.Domain, info.Password, message);

                    try
                    {
                        window.Run();
                    }
                    finally
                    {
                        window.Destroy();
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Opens the live one-time code viewer. The audit comment is gathered first; the permission
        /// test then accepts either the clipboard flag or CanCopyOTP, and the status check follows.
        /// </summary>
        public static void ViewOTPPassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            OpenSessionComment message;
            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!connection.AllowClipboard && !CanCopyOTP(connection))
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.UnableToResolveTheOTPMakeSureYouHaveTheXPermission, BusinessResources.SecurityRoleRight_Execute));
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return;
            }

            ViewOTPWindow window = new ViewOTPWindow(connection, message);

            try
            {
                window.Run();
            }
            finally
            {
                window.Destroy();
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Returns true only when ForceClose completes. Without ConfirmExit, or when open sessions
        /// will make ForceClose ask its own question anyway, the yes/no quit question is skipped,
        /// so the user is not asked twice.
        /// </summary>
        public static bool QuitApplication()
        {
            if (IsClosing)
            {
                return false;
            }

            IsClosing = true;

            try
            {
                if (!OptionManager.Options.ConfirmExit || (OptionManager.Options.CheckOpenedConnectionOnClose && OpenedConnectionManager.HasOpenedConnectionOnClose()))
                {
                    return ForceClose();
                }

                if (UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouWantToQuit, ApplicationManager.ApplicationName)) == DialogResult.No)
                {
                    return false;
                }

                return ForceClose();
            }
            finally
            {
                IsClosing = false;
            }
        }

        /// <summary>
        /// Passes when the data source subscription has not expired; when it has, the return value
        /// of the expired-subscription message decides.
        /// </summary>
        public static bool CheckTypeSupported(ConnectionType connectionType)
        {
            return !ConnectionManager.DataSource.IsExpired || UIManager.ShowExpiredSubscriptionMessage();
        }

        /// <summary>
        /// report receives progress text from OfflineManager; the dialog shows success or failure
        /// from ClearCache's result.
        /// </summary>
        public static void ClearOfflineCache(BaseConnectionDataSource baseConnectionDataSource, Action<string> report = null)
        {
            UIManager.ShowMessage(OfflineManager.ClearCache(baseConnectionDataSource, report) ? MsgResources.TheOfflineCacheWasSuccessfullyCleared : MsgResources.TheOfflineCacheCouldNotBeCleared);
        }

        /// <summary>
        /// Clones the selected entry, with its sub-connections if the user agrees, opens the clone
        /// in the editor and adds it to the current UI engine's data source on Accept. Sensitive
        /// values and passwords are resolved on the source first, so the clone holds resolved
        /// values rather than store keys.
        /// </summary>
        public static void DuplicateConnection(IConnectionSource connectionSource)
        {
            Connection connection = connectionSource?.CurrentConnectionWithGroup;
            if (connection == null)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            CanSaveResult canSave = SecurityManager.CanEdit(connection);

            if (!canSave.Result)
            {
                UIManager.ShowAccessDenied(canSave);
                return;
            }

            ResolveSensitivesAndPasswords(connection);
            BaseConnectionDataSource targetDataSource = EngineCurrencyManager.CurrentUIEngine.DataSource;

            // Sub-connections are not duplicated on their own: selecting a child ends here after
            // the permission check and resolving.
            if (!connection.IsChild)
            {
                bool cloneSubs = false;

                if (connection.Children.Length > 0)
                {
                    cloneSubs = UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDuplicateTheSubConnections, true, MessageBoxIcon.Asterisk);
                }

                Connection duplicate = ConnectionManager.CloneConnection(connection, cloneSubs);

                // A duplicated folder moves up one level by dropping the last path segment.
                // Example: Group A\B\C becomes A\B, and a one-segment Group A becomes empty, which
                // is the root.
                if (duplicate.ConnectionType == ConnectionType.Group && !string.IsNullOrEmpty(duplicate.Group))
                {
                    List<string> groupSplit = duplicate.Group.Split('\\').ToList();
                    groupSplit.RemoveAt(groupSplit.Count - 1);
                    duplicate.Group = groupSplit.Count == 0 ? string.Empty : groupSplit.Aggregate((current, next) => current + "\\" + next);
                }

                // The copy name is formatted against the new folder, after the folder change
                // above.
                duplicate.Name = ConnectionManager.FormatCopyName(duplicate, duplicate.Group);

                BaseConnectionSettingsWindow window = ConnectionEditorManager.GetEditor(duplicate, ConnectionEditMode.Default, false, true, false);

                try
                {
                    if (window.Run() != (int)ResponseType.Accept)
                    {
                        return;
                    }

                    // The view is rebuilt and the new entry selected only after a successful add;
                    // the finally block destroys the editor on every path.
                    ConnectionService.AddConnection(targetDataSource, duplicate, false, false, false);

                    UIManager.FrmMain.RefreshView(false);
                    UIService.FrmMain.LoadAllConnectionView(true);
                    UIManager.FrmMain.SelectConnection(duplicate);
                }
                finally
                {
                    window.Destroy();
                }
            }
        }

        /// <summary>
        /// With several selected entries each one is closed; otherwise CurrentConnection is closed.
        /// The embedded dashboard for the source refreshes afterwards in both cases.
        /// </summary>
        public static void CloseConnection(IConnectionSource source)
        {
            Connection[] connections = source.CurrentConnections;

            if (connections.Length > 1)
            {
                foreach (Connection connection in connections)
                {
                    ConnectionManager.CloseConnection(connection);
                }
            }
            else
            {
                ConnectionManager.CloseConnection(source.CurrentConnection);
            }

            EmbeddedViewManager.RefreshDashboard(source);
        }

        public static void CloseConnection(Connection connection)
        {
            ConnectionManager.CloseConnection(connection);
            // Blocks the calling thread for 120 ms after the close request and before the
            // dashboard refresh.
            Thread.Sleep(120);

            UIService.FrmMain.RefreshDashboard();
        }

        /// <summary>
        /// Edits the data source's root entry in place and saves through the engine only when the
        /// serialized form changed after Accept. Requires the settings right and is unavailable
        /// while the private vault is current.
        /// </summary>
        public static void EditRootSettings()
        {
            if (!SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.Settings) || PrivateConnectionManager.IsCurrent)
            {
                return;
            }

            ConnectionEngine engine = EngineCurrencyManager.DataSourceEngine;
            Connection connection = engine.RootConnection;
            // The snapshot must be taken before the editor opens, because the editor changes this
            // same object; comparing it afterwards is the only change detection.
            string originalXML = SerializationManager.SaveObjectToString(connection);

            BaseConnectionSettingsWindow window = ConnectionEditorManager.GetEditor(connection, ConnectionEditMode.Default, false, true, false);

            ResponseType response = (ResponseType)window.Run();
            window.Destroy();

            if (response != ResponseType.Accept)
            {
                return;
            }

            string modifiedXML = SerializationManager.SaveObjectToString(connection);

            if (originalXML != modifiedXML)
            {
                engine.SaveRoot(connection);
                UIManager.FrmMain.RefreshView(false);
                UIManager.FrmMain.SelectConnection(connection);
            }
        }

        /// <summary>
        /// Full edit path for the selected entry or folder: optional refresh, lookup in the UI
        /// engine, clone, edit-lock and check-out checks, editor, save when changed, folder rename
        /// propagation and lock release. Returns true only when the editor was accepted.
        /// </summary>
        public static bool EditConnection(IConnectionSource source)
        {
            if (source == null)
            {
                return false;
            }

            // isRootGroup means a folder node is selected rather than an entry; the folder's own
            // entry is then edited, taken from the source or found by the folder path.
            bool isRootGroup = source.IsGroupSelected == true && !source.IsConnectionRootSelected;

            if ((source.CurrentConnection == null && !isRootGroup) || !SecurityManager.EnableEdit(source.CurrentConnectionWithGroup))
            {
                return false;
            }

            CanSaveResult canSave = SecurityManager.CanEdit(source.CurrentConnectionWithGroup);

            if (!canSave.Result)
            {
                UIManager.ShowAccessDenied(canSave);
                return false;
            }

            Connection connectionSel = source.CurrentConnection;
            string groupName = string.Empty;

            if (isRootGroup)
            {
                // With group details shown in the main window, the folder path comes from the main
                // window's selection instead of the source.
                if (UIManager.IsShowGroupDetails && UIManager.FrmMain.CurrentConnectionWithGroup != null)
                {
                    groupName = UIManager.FrmMain.CurrentConnectionWithGroup.GroupMain;
                }
                else
                {
                    groupName = source.CurrentConnectionWithGroup.GroupMain;
                }
            }

            // DoRefreshBeforeEdit returns null when refresh is off, nothing is selected or the
            // entry is private; the current selection is then used unchanged.
            Connection refreshedConnection = DoRefreshBeforeEdit(source);
            connectionSel = refreshedConnection ?? connectionSel;

            Connection childEdit = null;
            Connection connectionEdit = null;

            ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

            if (isRootGroup)
            {
                if (source.CurrentGroupConnection != null)
                {
                    connectionEdit = source.CurrentGroupConnection;
                }
                else
                {
                    connectionEdit = engine.FindConnectionGroup(groupName);
                }
            }
            else
            {
                if (connectionSel != null)
                {
                    // Editing a sub-connection edits a clone of its parent, and childEdit records
                    // which child to open in the editor.
                    if (connectionSel.Parent != null)
                    {
                        childEdit = connectionSel;
                        connectionSel = connectionSel.Parent;
                    }

                    connectionEdit = engine.FindConnection(connectionSel.ID);
                }

                // An entry missing from the engine means the view no longer matches the data; the
                // view is refreshed and the edit abandoned.
                if (connectionEdit == null)
                {
                    source.RefreshView(false);
                    return false;
                }
            }

            if (connectionEdit == null)
            {
                return false;
            }

            // The editor and the save work on this clone, so cancelling leaves the engine's
            // instance as it was.
            connectionEdit = connectionEdit.Clone(true);

            BaseConnectionDataSource dataSource = connectionEdit.IsPrivate ? EngineCurrencyManager.PrivateVaultEngine.DataSource : EngineCurrencyManager.DataSourceEngine.DataSource;

            // An edit lock held by another user blocks the edit with a warning naming that user. A
            // lock from the current user is cleared first, so the user's own lock does not block.
            if (ConnectionStateManager.IsSupported)
            {
                ConnectionStateInformationDetail lockEdit = DataSourceManager.DataSource.State.GetLockEdit(connectionEdit.ID.ToString());
                bool clearLockEdit = ConnectionStateManager.ClearCurrentUserLockEdit(lockEdit);
                ConnectionStateManager.RefreshConnectionStates();

                if (lockEdit != null && !clearLockEdit)
                {
                    UIManager.ShowWarningMessage(string.Format(MsgResources.TheSessionXIsCurrentlyBeingEditedByY, VariableManager.ReplaceVariables(connectionEdit.Name, connectionEdit, 0, true), lockEdit.CreationLoggedUserName));
                    return false;
                }

                try
                {
                    // A check-out the user declines or cancels ends the edit before any lock is
                    // taken.
                    if (!ConnectionStateManager.VerifyCheckOutBeforeAction(connectionEdit))
                    {
                        return false;
                    }
                }
                catch (UserCancelConnectionException)
                {
                    return false;
                }
            }

            // Line endings are normalized to the platform newline in both snapshots, so a mere
            // CR/LF difference in serialization is not treated as a change.
            string originalConnection = SerializationManager.SaveObjectToString(connectionEdit).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            string originalConnectionGroup = connectionEdit.Group;
            Guid originalSecurityGroup = connectionEdit.SecurityGroup;

            // The lock is taken after every check that can return early; both exits below release
            // it.
            ConnectionStateManager.LockEdit(connectionEdit);

            LogManager.LogConnectionPropertiesViewed(connectionEdit);

            // In sub-connection mode the editor receives the child inside the cloned parent, so
            // its changes end up in the parent that is saved.
            if (ShowConnectionEditor(new ConnectionEditorParameters { Connection = childEdit == null ? connectionEdit : connectionEdit.Children.FirstOrDefault(c => c.ID == childEdit.ID), IsNew = false, ShowSidebar = true, ConnectionEditMode = childEdit != null ? ConnectionEditMode.AddSubConnection : ConnectionEditMode.Default }) != DialogResult.OK)
            {
                DataSourceManager.DataSource.State.ReleaseLockEdit(connectionEdit.ID);
                return false;
            }

            string modifiedString = SerializationManager.SaveObjectToString(connectionEdit).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            // A folder whose own path changed needs its contents moved as well, which is handled
            // below.
            bool groupNameModified = connectionEdit.ConnectionType == ConnectionType.Group && originalConnectionGroup != connectionEdit.Group;

            // Saving happens when the XML differs or only the security group changed. The pre-edit
            // XML is deserialized to give SaveConnection the previous state.
            if (originalConnection != modifiedString || originalSecurityGroup != connectionEdit.SecurityGroup)
            {
                Connection beforeChange = SerializationManager.LoadObjectFromString<Connection>(originalConnection, false);
                ConnectionManager.SaveConnection(dataSource, connectionEdit, beforeChange, ConnectionDataSourceDestination.Default, !groupNameModified, true);
            }

            MRUConnectionManager.Add(connectionEdit);

            bool renamedEntry = false;

            if (connectionEdit.ConnectionType == ConnectionType.Group)
            {
                if (source.CurrentConnectionsWithGroups != null)
                {
                    // Cached formatted names of the selected items are reset, so the renamed
                    // folder shows its new name.
                    source.CurrentConnectionsWithGroups.ForEach(c => { c.ResetNameFormatted(); });
                }

                // Data sources that cannot rename child folders themselves, and the private vault,
                // get the generic per-entry rename. Offline, the rename is written to the offline
                // cache and connections are reloaded from it.
                if (groupNameModified)
                {
                    if (!ConnectionManager.DataSource.SupportsChildGroupRename || connectionEdit.IsPrivate)
                    {
                        RenameGroup(originalConnectionGroup, connectionEdit.Group, connectionEdit.ID);
                        renamedEntry = true;
                    }
                    else if (OfflineManager.IsOffline)
                    {
                        OfflineManager.SaveRenameToOffline(dataSource, ConnectionManager.Connections, originalConnectionGroup, connectionEdit.Group);
                        ConnectionManager.LoadConnectionsFromOffline(dataSource.Engine);
                    }

                    UIManager.FrmMain.LoadAllConnectionView(true);
                }
            }

            dataSource.State.ReleaseLockEdit(connectionEdit.ID);

            source.RefreshView(false);
            source.NotifyCurrentConnectionListChanged();

            // After a generic folder rename the edited entry is selected again in the source.
            if (renamedEntry)
            {
                source.SelectConnection(connectionEdit);
            }

            return true;
        }

        /// <summary>
        /// Adds each selected entry to an extra folder chosen by the user, so it also appears
        /// there. Folders and multi-gateway entries are passed over. Entries failing edit or add
        /// rights, sub-connections and entries already in the target are recorded in a batch result
        /// instead of stopping the loop.
        /// </summary>
        public static void CreateGroupShortcut(IConnectionSource source)
        {
            if (source == null)
            {
                return;
            }

            if (source.CurrentConnection == null && source.CurrentGroupConnection == null)
            {
                return;
            }

            CanSaveResult canSave = SecurityManager.CanEdit(source.CurrentConnectionWithGroup);

            if (!canSave.Result)
            {
                UIManager.ShowAccessDenied(canSave);
                return;
            }

            SelectGroupWindow window = new SelectGroupWindow();

            Connection[] sourceConn = EngineCurrencyManager.CurrentUIEngine.Connections;

            Connection selectedConnection = source.CurrentConnection;

            if (source.CurrentConnection != null)
            {
                window.LoadConnectionList(source.CurrentConnection.Group, sourceConn, true, false, false);
            }
            else
            {
                window.LoadConnectionList(string.Empty, sourceConn, true, false, false);
            }

            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                // An empty folder path means the root, which needs its own add right.
                if (string.IsNullOrEmpty(window.CurrentGroup) && !RootConnectionManager.CanAddInRoot)
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                    return;
                }

                canSave = SecurityManager.CanAddInGroup(window.CurrentGroup);

                if (!canSave.Result)
                {
                    UIManager.ShowAccessDenied(canSave);
                    return;
                }

                BatchActionResults results = new BatchActionResults();
                // Saves run inside a data source batch. EndBatch is in finally, so the batch
                // closes even when a save throws, and the result window appears only when
                // something was skipped or failed.
                ConnectionManager.DataSource.BeginBatch();

                try
                {
                    foreach (Connection conn in source.CurrentConnections)
                    {
                        if (conn.ConnectionType != ConnectionType.Group && conn.ConnectionType != ConnectionType.MultiRemoteDesktopGW)
                        {
                            BatchActionResult result = new BatchActionResult();

                            if (!SecurityManager.EnableEdit(conn))
                            {
                                result.Status = BatchActionResultStatus.Skip;
                                result.Message = MsgResources.EditPermissionsAreRequiredToCreateAShortcutOfThisEntry;
                                result.ConnectionId = conn.ID;
                                results.Add(result);
                            }
                            else if (!SecurityManager.EnableAdd(conn))
                            {
                                result.Status = BatchActionResultStatus.Skip;
                                result.Message = MsgResources.AddPermissionsAreRequiredInThisEntrysParentFolder;
                                result.ConnectionId = conn.ID;
                                results.Add(result);
                            }
                            else if (conn.IsChild)
                            {
                                result.Status = BatchActionResultStatus.Skip;
                                result.Message = MsgResources.AChildEntryCannotBeAShortcut;
                                result.ConnectionId = conn.ID;
                                results.Add(result);
                            }
                            else if (conn.Groups.Contains(window.CurrentGroup))
                            {
                                result.Status = BatchActionResultStatus.Error;
                                result.Message = string.Format(MsgResources.XAlreadyContainsAShortcutOfX, window.CurrentGroup, conn.Name);
                                result.ConnectionId = conn.ID;
                                results.Add(result);
                            }
                            else
                            {
                                result.Status = BatchActionResultStatus.Success;
                                result.ConnectionId = conn.ID;
                                results.Add(result);

                                // MergeMultiGroups adds the target path to the entry's folder
                                // list, then the whole entry is saved.
                                conn.MergeMultiGroups(window.CurrentGroup);
                                ConnectionManager.SaveConnection(ConnectionManager.DataSource, conn, null, ConnectionDataSourceDestination.Default);

                                LogManager.LogConnectionShortcutAdded(conn);
                            }
                        }
                    }
                }
                finally
                {
                    ConnectionManager.DataSource.EndBatch();

                    if (results.ErrorCount + results.SkipCount > 0)
                    {
                        BatchActionResultWindow batchActionResultWindow = new BatchActionResultWindow(results);
                        batchActionResultWindow.Run();
                        batchActionResultWindow.Destroy();
                    }
                }

                source.RefreshView(false);

                if (selectedConnection != null)
                {
                    // The entry selected before the dialog is selected again after the view
                    // refresh.
                    UIManager.FrmMain.SelectConnection(selectedConnection);
                }
            }
            finally
            {
                window.Destroy();
            }
        }

        /// <summary>
        /// Edit path for a connection passed in directly. Permission is checked on the caller's
        /// object, the clone goes to the optional refresh, and the data source engine's instance is
        /// then found by the root ID and edited; on Accept it is saved to
        /// ConnectionManager.DataSource when its XML changed.
        /// </summary>
        public static bool EditConnection(Connection connection, object editParameter = null, ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.Default)
        {
            if (connection == null)
            {
                return false;
            }

            if (!SecurityManager.EnableEdit(connection))
            {
                return false;
            }

            CanSaveResult canSave = SecurityManager.CanEdit(connection);
            // The clone, not the caller's object, is what the refresh step below receives.
            connection = connection.Clone(true);

            if (!canSave.Result)
            {
                UIManager.ShowAccessDenied(canSave);
                return false;
            }

            Connection connectionSel = connection;
            bool hasRefreshed = false;

            if (OptionManager.Options.RefreshBeforeEdit || PolicyManager.Policy.ForceRefreshBeforeEditEntry)
            {
                RefreshConnectionResult refreshed = ConnectionManager.RefreshConnections(connection);
                connectionSel = refreshed.Connection;
                if (refreshed.HasRefreshed)
                {
                    hasRefreshed = true;
                }
            }

            Connection child = null;

            if (connectionSel != null)
            {
                if (connectionSel.Parent != null)
                {
                    child = connectionSel;
                    connectionSel = connectionSel.Parent;
                }

                // The editor receives the data source engine's instance found by the root ID; a
                // child selection is edited inside that parent.
                connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionSel.ID);
            }

            if (connection == null)
            {
                return false;
            }

            string originalConnection = SerializationManager.SaveObjectToString(connection);

            if (ShowConnectionEditor(new ConnectionEditorParameters { Connection = child == null ? connection : connection.Children.FirstOrDefault(c => c.ID == child.ID), IsNew = false, ShowSidebar = true, ConnectionEditMode = child != null ? ConnectionEditMode.AddSubConnection : ConnectionEditMode.Default }) != DialogResult.OK)
            {
                // A refresh may have changed what the tree shows, so the full view reloads even on
                // cancel.
                if (hasRefreshed)
                {
                    UIManager.FrmMain.LoadAllConnectionView(true);
                }

                return false;
            }

            string modifiedConnection = SerializationManager.SaveObjectToString(connection);

            // Change detection compares the raw XML snapshots, without the line-ending
            // normalization used by the source-based overload.
            if (originalConnection != modifiedConnection)
            {
                Connection beforeChange = SerializationManager.LoadObjectFromString<Connection>(originalConnection, false);
                ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, beforeChange, destination);
            }

            MRUConnectionManager.Add(connection);

            return true;
        }

        /// <summary>
        /// Converts the GTK response to a DialogResult: Accept becomes OK and every other response
        /// Cancel. The editor is destroyed on every path.
        /// </summary>
        public static DialogResult ShowConnectionEditor(ConnectionEditorParameters parameters)
        {
            BaseConnectionSettingsWindow window = ConnectionEditorManager.GetEditor(parameters);

            try
            {
                return window.Run() == (int)ResponseType.Accept ? DialogResult.OK : DialogResult.Cancel;
            }
            finally
            {
                window.Destroy();
            }
        }

        /// <summary>
        /// After the data source dialog is accepted, the stored data source list is rebuilt from
        /// the dialog's list: the old entries are disposed, a dirty offline cache is cleared first,
        /// and each dialog entry is stored as a clone. Options are saved, the data source list
        /// refreshes, and a different current data source becomes active.
        /// </summary>
        public static void EditDataSource()
        {
            BaseConnectionDataSource currentDataSource = null;

            using (DataSourceOptionsWindow frm = new DataSourceOptionsWindow())
            {
                try
                {
                    if (frm.Run() != (int)ResponseType.Accept)
                    {
                        return;
                    }

                    foreach (var datasource in OptionManager.OptionSensitive.DataSourceList)
                        datasource?.Dispose();

                    OptionManager.OptionSensitive.DataSourceListClear();

                    foreach (BaseConnectionDataSource dataSource in frm.DataSources)
                    {
                        // IsOfflineCacheDirty is cleared only when ClearCache succeeds, so a
                        // failed clear stays flagged for the next time.
                        if (dataSource.IsOfflineCacheDirty && OfflineManager.ClearCache(dataSource))
                            dataSource.IsOfflineCacheDirty = false;
                        BaseConnectionDataSource cloneForStorage = dataSource.Clone();
                        OptionManager.OptionSensitive.DataSourceList.Add(cloneForStorage);

                        // The current data source is matched by ID to its stored clone, so the
                        // clone, not the dialog's instance, becomes active below.
                        if (frm.CurrentDataSource != null && cloneForStorage.ID == frm.CurrentDataSource.ID)
                        {
                            currentDataSource = cloneForStorage;
                        }
                    }
                }
                finally
                {
                    frm.Destroy();
                }

                OptionManager.SaveOptions(false);
                OptionManager.SaveOptionsSensitive();

                bool datasourceChange = currentDataSource != null && ConnectionManager.DataSource.ID != currentDataSource.ID;
                // The disable flag is raised during the list refresh only when the active data
                // source will change; the switch itself happens after the refresh.
                DataSourceService.DisableDataSourceChanged = datasourceChange;

                try
                {
                    UIManager.FrmMain.RefreshDataSources();
                }
                finally
                {
                    DataSourceManager.DisableDataSourceChanged = false;
                }

                if (datasourceChange)
                {
                    ConnectionManager.DataSource = currentDataSource;
                }
            }
        }

        public static void EditMyPersonalCredentials()
        {
            TemplateManager.EditMyPersonalCredentials();
        }

        /// <summary>
        /// Acts on non-session entries (data entries, folders, credentials, contacts) according to
        /// the open mode: copy or view a password, open a web entry in a browser, or show the
        /// entry. Other connection types return without action.
        /// </summary>
        public static void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode)
        {
            if (currentConnection == null)
            {
                return;
            }

            // Without execute rights a temporary access request is checked: an error shows the
            // unable-to-execute message and a redirect to the request flow ends the action.
            // Browsing for a credential skips this check.
            if (openConnectionMode != OpenConnectionMode.BrowseCredential && !SecurityRoleManager.CanExecute(currentConnection, false))
            {
                TemporaryAccessResult result = TemporaryAccessManager.ValidateTemporaryAccess(currentConnection, AccessRequestAction.Execute, true);
                switch (result)
                {
                    case TemporaryAccessResult.AccessNotNeeded:
                        break;
                    case TemporaryAccessResult.AccessError:
                        ShowUnableToExecute(currentConnection);
                        return;
                    case TemporaryAccessResult.UserRedirected:
                        return;
                }
            }

            if (openConnectionMode != OpenConnectionMode.BrowseCredential && !SecurityRoleManager.CanExecute(currentConnection, false))
            {
                TemporaryAccessResult result = TemporaryAccessManager.ValidateTemporaryAccess(currentConnection, AccessRequestAction.Execute, true);
                switch (result)
                {
                    case TemporaryAccessResult.AccessNotNeeded:
                    case TemporaryAccessResult.AccessError:
                        break;
                    case TemporaryAccessResult.UserRedirected:
                        ShowUnableToExecute(currentConnection);
                        return;
                }
            }

            if (!ConnectionTypeService.IsSupported(currentConnection))
            {
                return;
            }

            if (currentConnection.ConnectionType == ConnectionType.Contact)
            {
                ViewContact(currentConnection);
                return;
            }

            if (currentConnection.ConnectionType != ConnectionType.DataEntry && currentConnection.ConnectionType != ConnectionType.Group && currentConnection.ConnectionType != ConnectionType.Credential)
            {
                return;
            }

            if (openConnectionMode == OpenConnectionMode.BrowseHost)
            {
                return;
            }

            if (openConnectionMode == OpenConnectionMode.EditMode)
            {
                SecurityManager.EnableEdit(currentConnection);
                return;
            }

            try
            {
                // Prepare(true, openOffline: false) produces the entry used by every later step. A
                // failure is logged at debug level and ends the action.
                currentConnection = currentConnection.Prepare(true, openOffline: false);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                return;
            }

            // Copy-password mode copies only when CanCopyPassword passes and returns in both
            // cases.
            if (openConnectionMode == OpenConnectionMode.CopyPassword)
            {
                if (CanCopyPassword(currentConnection))
                {
                    CopyPassword(currentConnection);
                }

                return;
            }

            if (openConnectionMode == OpenConnectionMode.ViewPassword)
            {
                ViewEntryPassword(currentConnection);
                return;
            }

            // Web browser modes open the entry through a web browser connection built by
            // DoDataEntryOpen. WebBrowserOpen passes its mode explicitly; quick open lets the
            // entry's display mode decide.
            if ((currentConnection.ConnectionType == ConnectionType.DataEntry) && (openConnectionMode == OpenConnectionMode.WebBrowserOpen))
            {
                DoDataEntryOpen(currentConnection, true, openConnectionMode);
                return;
            }

            if ((currentConnection.ConnectionType == ConnectionType.DataEntry) && (openConnectionMode == OpenConnectionMode.WebBrowserQuickOpen))
            {
                DoDataEntryOpen(currentConnection);
                return;
            }

            // Default path: ask for the open-session comment and show the entry. Cancelling the
            // prompt is logged and ends quietly.
            try
            {
                OpenSessionComment message = ConnectionManager.GetMessageOpenSession(currentConnection);
                DoEntryView(currentConnection, message);
            }
            catch (UserCancelConnectionException ucce)
            {
                LogManager.LogDebug(ucce);
            }
        }

        public static void ExpandAll(ITreeConnectionSource owner)
        {
            if (owner != null)
            {
                owner.ExpandAll();
            }
        }

        /// <summary>
        /// Exports the whole data source, or the whole private vault when it is current, to a file
        /// chosen in the export-mode dialog. From the data source only entries whose passwords the
        /// user may view and which the user may edit are included; the private vault list is
        /// exported without that filter.
        /// </summary>
        public static void ExportAllConnections(SerializationFormat serializationFormat = SerializationFormat.Json)
        {
            List<Connection> connections = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.Connections.ToList() : ConnectionManager.Connections.Where(c => ActionManager.CanViewPassword(c, false) && SecurityManager.EnableEdit(c)).ToList();

            if (connections.Count == 0)
            {
                UIManager.ShowWarningMessage(MsgResources.NoEntriesAvailableForExport);
                return;
            }

            // ToList copies references only, so AllowPasswordVariable is switched off on the
            // entries held by the managers, before the dialog opens.
            connections.ForEach(c => { c.AllowPasswordVariable = false; });

            UIService.ShowSelectExportMode(serializationFormat, FileManager.ReplaceInvalidChars(ConnectionManager.DataSource.Name) + (serializationFormat == SerializationFormat.Json ? ApplicationManager.Descriptor.DefaultExtension : ".xml"), (result) =>
            {
                if (result.Canceled)
                {
                    return;
                }

                LogConnectionExportedFormat logConnectionExportedFormat;
                // The log records the export format: Json and Xml map directly, and any other
                // format is logged as Rdm.
                switch (serializationFormat)
                {
                    case SerializationFormat.Json:
                        logConnectionExportedFormat = LogConnectionExportedFormat.Json;
                        break;

                    case SerializationFormat.Xml:
                        logConnectionExportedFormat = LogConnectionExportedFormat.Xml;
                        break;

                    default:
                        logConnectionExportedFormat = LogConnectionExportedFormat.Rdm;
                        break;
                }

                LogManager.LogExportAll(result.IncludeCredentials, !string.IsNullOrEmpty(result.MasterKey), logConnectionExportedFormat);
                // Whether a master key was given is logged as a flag, not its value; the key
                // string is converted to a SecureString for the export call.
                ImportExportService.ExportToRDMFile(result.FileName, connections.ToArray(), result.IncludeCredentials, false, false, result.MasterKey.ToSecureString(), result.RemoveAllFolders, result.IncludeSecurityGroups, false, serializationFormat, result.ExportFileVersion);
            }, false);
        }

        /// <summary>
        /// Exports the selected entries and folders to a file named after the selection. An empty
        /// or null selection returns before any dialog.
        /// </summary>
        public static void ExportCurrentConnections(IConnectionSource source, SerializationFormat serializationFormat = SerializationFormat.Json)
        {
            if (source.CurrentConnectionsWithGroups.IsNullOrEmpty())
            {
                return;
            }

            string fileReturn = FileManager.ReplaceInvalidChars(source.CurrentConnectionWithGroup.NameExpanded);
            // For a folder selection the file is named from the folder path instead of the entry's
            // expanded name.
            if (source.IsGroupSelected)
            {
                fileReturn = FileManager.GetFileName(source.CurrentGroup);
            }

            Connection[] cons = source.CurrentConnectionsWithGroups;
            string filename;
            // Json and any unlisted format use the application's default extension; Xml and OldXml
            // use .xml.
            switch (serializationFormat)
            {
                case SerializationFormat.Json:
                    filename = fileReturn + ApplicationManager.Descriptor.DefaultExtension;
                    break;

                case SerializationFormat.Xml:
                case SerializationFormat.OldXml:
                    filename = fileReturn + ".xml";
                    break;

                default:
                    filename = fileReturn + ApplicationManager.Descriptor.DefaultExtension;
                    break;
            }


            UIService.ShowSelectExportMode(serializationFormat, filename, (result) =>
            {
                if (result.Canceled)
                {
                    return;
                }

                // Children whose parent is also selected are dropped, and the parent is exported
                // instead. Entries failing view-password or edit rights are removed at this point,
                // after the dialog.
                ImportExportService.ExportToRDMFile(result.FileName, cons.Where(c => ActionManager.CanViewPassword(c, false) && SecurityManager.EnableEdit(c) && (c.Parent == null || !cons.Contains(c.Parent))).ToArray(), result.IncludeCredentials, true, true, result.MasterKey.ToSecureString(), result.RemoveAllFolders, result.IncludeSecurityGroups, result.ExcludeShortcuts, serializationFormat, result.ExportFileVersion);
            }, true);
        }

        /// <summary>
        /// Writes the selected entry, with variables applied, to an RDP file chosen in a save
        /// dialog that starts in the user's profile folder; the dialog is destroyed in finally.
        /// </summary>
        public static void ExportConnectionToRDP(IConnectionSource source)
        {
            Connection connection = source.CurrentConnection;

            if (connection == null)
            {
                return;
            }

            connection = VariableManager.ApplyVariables(false, false, connection);
            string[] rdpFilter = FilterConsts.RDP_FILTER;
            FileChooserDialog fileChooser = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Save, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblSave, ResponseType.Accept)
            {
                Filter = new FileFilter(),
                CurrentName = FileManager.ReplaceInvalidChars(source.CurrentConnectionWithGroup.NameExpanded) + ".rdp"
            };
            fileChooser.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            Array.ForEach(rdpFilter, ext => fileChooser.Filter.AddPattern("*." + ext));

            try
            {
                if (fileChooser.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                bool matchfilter = false;

                foreach (string filter in rdpFilter)
                {
                    // The chosen name keeps its extension when it ends with any filter extension,
                    // compared case-insensitively. Otherwise Path.ChangeExtension replaces the
                    // extension with the first filter entry, so server.txt becomes server with
                    // that first extension.
                    if (fileChooser.Filename.EndsWith(filter, StringComparison.CurrentCultureIgnoreCase))
                    {
                        matchfilter = true;
                        break;
                    }
                }

                string destinationFileName = matchfilter ? fileChooser.Filename : Path.ChangeExtension(fileChooser.Filename, rdpFilter[0]);

                ImportExportManager.ExportToRDPFile(connection, destinationFileName);
            }
            finally
            {
                fileChooser.Destroy();
            }
        }

        /// <summary>
        /// Opens the source's selected entries. Control-state updates are suspended for the whole
        /// call by the disposable SetControlStatesDisabler. Without execute rights, a
        /// multi-selection must show temporary access not needed for every entry after a cache
        /// refresh, while a single entry goes through the interactive temporary access flow.
        /// </summary>
        public static ConnectionResult OpenConnections(OpenConnectionMode openConnectionMode, IConnectionSource source, bool checkOpenedConnection = false)
        {
            using (new SetControlStatesDisabler())
            {
                if (source == null || source.CurrentConnection == null)
                {
                    return null;
                }

                Connection currentConnection = source.CurrentConnection;

                if (currentConnection == null)
                {
                    return null;
                }

                Connection[] connections = source.CurrentConnections;

                if (openConnectionMode != OpenConnectionMode.BrowseCredential && !SecurityRoleManager.CanExecute(connections, false))
                {
                    if (connections.Length != 1)
                    {
                        TemporaryAccessManager.RefreshCache();
                        if (!connections.All(c => TemporaryAccessManager.ValidateTemporaryAccess(c, AccessRequestAction.Execute) == TemporaryAccessResult.AccessNotNeeded))
                        {
                            return ShowUnableToExecute(connections);
                        }
                    }
                    else
                    {
                        TemporaryAccessResult result = TemporaryAccessManager.ValidateTemporaryAccess(connections[0], AccessRequestAction.Execute, true);
                        switch (result)
                        {
                            case TemporaryAccessResult.AccessNotNeeded:
                                break;
                            case TemporaryAccessResult.AccessError:
                                return ShowUnableToExecute(connections);
                            case TemporaryAccessResult.UserRedirected:
                                return null;
                        }
                    }
                }

                Connection selectedConnection = source.CurrentConnection;

                // With checkOpenedConnection, entries that are already open are dropped unless a
                // new instance was requested.
                connections = CheckOpenedConnections(checkOpenedConnection, openConnectionMode, connections);

                try
                {
                    CheckCollapseOnOpen(selectedConnection);
                    ConnectionResult result = DoOpenConnection(connections, openConnectionMode, source);
                    CheckMinimizeOnOpen(selectedConnection, openConnectionMode);
                    EmbeddedViewManager.RefreshDashboard(source);
                    return result;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Same permission and temporary-access steps as the source overload, but takes the entries
        /// directly and applies the execute check for every open mode, including credential
        /// browsing. The dashboard is not refreshed here.
        /// </summary>
        public static ConnectionResult OpenConnections(Connection[] currentConnections, OpenConnectionMode openConnectionMode = OpenConnectionMode.Default, IConnectionSource source = null, bool checkOpenedConnection = false)
        {
            using (new SetControlStatesDisabler())
            {
                if (currentConnections.IsNullOrEmpty())
                {
                    return null;
                }

                if (!SecurityRoleManager.CanExecute(currentConnections, false))
                {
                    if (currentConnections.Length != 1)
                    {
                        TemporaryAccessManager.RefreshCache();
                        if (!currentConnections.All(c => TemporaryAccessManager.ValidateTemporaryAccess(c, AccessRequestAction.Execute) == TemporaryAccessResult.AccessNotNeeded))
                        {
                            return ShowUnableToExecute(currentConnections);
                        }
                    }
                    else
                    {
                        TemporaryAccessResult result = TemporaryAccessManager.ValidateTemporaryAccess(currentConnections[0], AccessRequestAction.Execute, true);

                        switch (result)
                        {
                            case TemporaryAccessResult.AccessNotNeeded:
                                break;
                            case TemporaryAccessResult.AccessError:
                                return ShowUnableToExecute(currentConnections);
                            case TemporaryAccessResult.UserRedirected:
                                return null;
                        }
                    }
                }

                // The first entry is taken before filtering, so the hooks still receive an entry
                // when every entry was already open.
                Connection firstConnection = currentConnections[0];
                currentConnections = CheckOpenedConnections(checkOpenedConnection, openConnectionMode, currentConnections);

                try
                {
                    CheckCollapseOnOpen(firstConnection);
                    var tabConnections = DoOpenConnection(currentConnections, openConnectionMode, source);
                    CheckMinimizeOnOpen(firstConnection, openConnectionMode);

                    return tabConnections;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Opens one entry in the main window after the execute and temporary-access checks.
        /// </summary>
        public static ConnectionResult OpenConnection(Connection currentConnection, OpenConnectionMode openConnectionMode)
        {
            using (new SetControlStatesDisabler())
            {
                if (currentConnection == null)
                {
                    return null;
                }

                if (!SecurityRoleManager.CanExecute(currentConnection, false))
                {
                    TemporaryAccessResult result = TemporaryAccessManager.ValidateTemporaryAccess(currentConnection, AccessRequestAction.Execute, true);
                    switch (result)
                    {
                        case TemporaryAccessResult.AccessNotNeeded:
                            break;
                        case TemporaryAccessResult.AccessError:
                            return ShowUnableToExecute(currentConnection);
                        case TemporaryAccessResult.UserRedirected:
                            return null;
                    }
                }

                // A second session opens a copy of the entry switched to console host mode, using
                // the default open mode; this branch is outside the exception handler below.
                if (openConnectionMode == OpenConnectionMode.SecondSession)
                {
                    currentConnection = currentConnection.Copy();
                    currentConnection.AlternateHostMode = AlternateHostMode.Console;
                    CheckCollapseOnOpen(currentConnection);
                    var result1 = DoOpenConnection(new[] { currentConnection }, OpenConnectionMode.Default, UIManager.FrmMain);
                    CheckCollapseOnOpen(currentConnection);
                    return result1;
                }

                try
                {
                    CheckCollapseOnOpen(currentConnection);
                    var result2 = DoOpenConnection(new[] { currentConnection }, openConnectionMode, UIManager.FrmMain);
                    CheckCollapseOnOpen(currentConnection);
                    return result2;
                }
                catch (Exception ex)
                {
                    LogManager.LogDebug(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Reconnects an open session. An embedded view whose type supports it reconnects in place
        /// unless the effective reconnect mode is standalone or a full reconnect is forced for
        /// gateway sessions; otherwise the session is closed, the UI waits 500 ms, and the entry
        /// opens again. Control-state updates are disabled throughout.
        /// </summary>
        public static void Reconnect(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            UIManager.DisableSetControlStates();
            try
            {
                IEmbeddedView embeddedView = EmbeddedViewManager.GetEmbeddedView(connection);
                if (embeddedView != null)
                {
                    ConnectionTypeDescriptor descriptor = ConnectionTypeService.Find(connection);
                    ReconnectMode reconnectMode = connection.ReconnectMode;
                    // A Default reconnect mode on the entry defers to the global RDP reconnect
                    // option.
                    if (reconnectMode == ReconnectMode.Default)
                    {
                        reconnectMode = OptionManager.Options.RDPReconnectMode;
                    }

                    if (descriptor != null && descriptor.SupportReconnectEmbedded && reconnectMode != ReconnectMode.Standalone && !ForceFullReconnect(connection))
                    {
                        embeddedView.Reconnect();
                        return;
                    }
                }

                // If the session cannot be closed, nothing happens.
                if (!ConnectionManager.CanCloseConnection(connection))
                {
                    return;
                }

                ConnectionManager.CloseConnection(connection);
                UIManager.Sleep(500);
                OpenConnection(connection, OpenConnectionMode.Default);
            }
            finally
            {
                UIManager.EnableSetControlStates();
            }
        }

        /// <summary>
        /// Applies only to the cloud data source type when logged in with Azure AD authentication;
        /// it revalidates the login for the logged user name.
        /// </summary>
        public static void RefreshAzureToken()
        {
            RDMSConnectionDataSource azureCloudDataSource = ConnectionManager.DataSource as RDMSConnectionDataSource;

            if (azureCloudDataSource != null)
            {
                if (azureCloudDataSource.IsLogged && azureCloudDataSource.UseAzureADAuthentication)
                {
                    azureCloudDataSource.ValidateUseOffice365Authentication(azureCloudDataSource.LoggedUserName);
                }
            }
        }

        /// <summary>
        /// Reloads the connection view. Holding Control turns a normal refresh into a full reset:
        /// it targets the data source engine instead of the current UI engine, clears the cache and
        /// offline file, resets user and repository caches, and asks before discarding offline
        /// work. resetCache and resetUserInfo request the same resets without Control.
        /// </summary>
        public static void RefreshConnections(bool resetCache = false, bool resetUserInfo = false, bool goonline = true, bool changingRepository = false, ConnectionEngine engine = null, RefreshConnectionsMode mode = RefreshConnectionsMode.Default)
        {
            if (UIManager.FrmMain == null)
            {
                return;
            }

            bool isControlPressed = UIService.ControlPressed;

            if (engine == null)
            {
                engine = isControlPressed ? EngineCurrencyManager.DataSourceEngine : EngineCurrencyManager.CurrentUIEngine;
            }

            if (engine == null)
            {
                return;
            }

            // UserCancelled is cleared on both the engine's data source and the global one, so an
            // earlier cancel does not abort this load.
            engine.DataSource.UserCancelled = false;
            DataSourceManager.DataSource.UserCancelled = false;

            // Offline, clearing the cache discards the offline copy, so the user must confirm;
            // declining aborts the whole refresh.
            if (OfflineManager.IsOffline && (isControlPressed || resetCache))
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.YoureAboutToClearYourOfflineCacheAreYouSureYouWantToContinue, false, MessageBoxIcon.Asterisk))
                {
                    return;
                }
            }

            // The offline state is read before anything below tries to go online.
            bool wasOffline = engine.DataSource.IsOffline;

            // A second confirmation appears when Control is held offline with unsaved offline
            // changes.
            if (isControlPressed && engine.IsOffline && OfflineManager.HasOfflineChanges(engine))
            {
                if (!UIManager.ShowConfirmationMessage(MsgResources.YouWillLoseAllYourOfflineModificationsDoYouWantToContinue, false, MessageBoxIcon.Asterisk))
                {
                    return;
                }
            }

            RepositoryManager.SetForcePrompt(DataSourceManager.DataSource);

            // A plain refresh tries to go online unless goonline is false; the reset path below
            // goes online after clearing instead.
            if (!isControlPressed && goonline)
            {
                OfflineManager.GoOnline(engine.DataSource);
            }

            if (isControlPressed || resetCache)
            {
                ConnectionManager.ResetCache(engine.DataSource);
                OfflineManager.ClearOfflineFile(engine.DataSource);
                OfflineManager.GoOnline(engine.DataSource);
            }

            if (isControlPressed || resetUserInfo)
            {
                DataSourceManager.DataSource.ResetUserCache();
                RepositoryManager.ResetCache();
                // Repository refresh errors are swallowed, so the view refresh below still runs.
                try
                {
                    RepositoryManager.Refresh(false);
                }
                catch (Exception)
                {
                }
            }

            // An engine that was offline before this call also gets the data source list
            // refreshed.
            if (wasOffline)
            {
                UIManager.FrmMain.RefreshDataSources();
            }

            if (changingRepository)
            {
                UIManager.FrmMain.RefreshViewChangeRepository(true);
            }
            else
            {
                UIManager.FrmMain.RefreshView(true);
            }
        }

        public static void RefreshDashboard()
        {
            UIManager.FrmMain?.RefreshDashboard();
        }

        /// <summary>
        /// Free and enterprise editions use different registration dialogs; control states refresh
        /// afterwards whatever the result.
        /// </summary>
        public static bool RegisterVersion()
        {
            bool register = RegistrationService.IsFreeEdition ? RegistrationManager.ShowRegisterFree() : RegistrationManager.ShowRegisterEnterprise();

            UIManager.FrmMain?.SetControlStates();
            return register;
        }

        /// <summary>
        /// Moves entries from one folder path to another after a folder rename. It targets the
        /// private vault when current, otherwise the data source, using lists without multi-folder
        /// duplicates.
        /// </summary>
        public static void RenameGroup(string oldValue, string newValue, Guid ignoreID)
        {
            ConnectionDataSourceDestination destination;
            Connection[] connectionDest;
            BaseConnectionDataSource privateDataSource;

            if (PrivateConnectionManager.IsCurrent)
            {
                destination = ConnectionDataSourceDestination.Private;
                connectionDest = PrivateConnectionManager.ConnectionsNoMultiGroup();
                privateDataSource = PrivateConnectionManager.PrivateDataSource;
            }
            else
            {
                destination = ConnectionDataSourceDestination.DataSource;
                connectionDest = ConnectionManager.ConnectionsNoMultiGroup();
                privateDataSource = ConnectionManager.DataSource;
            }

            // Data sources that rename child folders themselves need only the folder entry whose
            // Group equals the old path updated and saved. Offline, the rename is also written to
            // the offline cache and the engine reloads from it.
            if (!PrivateConnectionManager.IsCurrent && privateDataSource.SupportsChildGroupRename)
            {
                // Datasources with hardcoded way to rename group        
                Connection oldConnection = connectionDest.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && c.Group == oldValue);

                if (oldConnection != null)
                {
                    if (oldConnection.ReplaceGroup(oldValue, newValue))
                    {
                        ConnectionManager.SaveConnection(ConnectionManager.DataSource, oldConnection, null, destination);

                        if (OfflineManager.IsOffline)
                        {
                            OfflineManager.SaveRenameToOffline(privateDataSource, connectionDest, oldValue, newValue);
                            ConnectionManager.LoadConnectionsFromOffline(privateDataSource.Engine);
                        }
                    }
                }
            }
            else
            {
                //Generic way to rename a group
                List<Connection> connectionToAdd = new List<Connection>();

                foreach (Connection conn in connectionDest)
                {
                    // ignoreID skips the folder entry being edited, which EditConnection has
                    // already saved before calling here.
                    if (conn.ID != ignoreID)
                    {
                        // ReplaceGroup returns true when it changed the entry's path; a clone of
                        // each changed entry is collected for saving.
                        if (conn.ReplaceGroup(oldValue, newValue))
                        {
                            connectionToAdd.Add(conn.Clone(true));
                        }
                    }
                }

                if (connectionToAdd.Count == 0)
                {
                    return;
                }

                privateDataSource.BeginBatch();
                try
                {
                    // For the hub data source, entries are saved in ordinal order of NameFull; a
                    // prefix sorts first, so A comes before A\B.
                    if (DataSourceManager.IsHub)
                    {
                        connectionToAdd.Sort((c1, c2) => string.Compare(c1.NameFull, c2.NameFull, StringComparison.Ordinal));
                    }

                    foreach (Connection connection in connectionToAdd)
                    {
                        ConnectionManager.SaveConnection(privateDataSource, connection, null, destination);
                    }
                }
                finally
                {
                    // EndBatch runs in finally, so the batch closes even when a save throws.
                    privateDataSource.EndBatch();
                }
            }
        }

        // Sometimes the passwords haven't been resolved
        // and value contains the key of a password from the account store
        // we resolves the value this way if it's unresolved
        public static string ResolvePassword(string value)
        {
            return DataSourceManager.ResolvePassword(value);
        }

        public static void ResolvePasswords(Connection connectionToResolve)
        {
            DataSourceManager.ResolvePasswords(connectionToResolve);
        }

        public static void ResolvePasswords(Connection connectionToResolve, AttachmentItem attachment)
        {
            DataSourceManager.ResolvePasswords(connectionToResolve, attachment);
        }

        /// <summary>
        /// Revokes the current user's active access request for the selected entry. It acts only
        /// when exactly one active request exists; none or several leave everything unchanged.
        /// </summary>
        public static void RevokeTemporaryAccess(IConnectionSource connectionSource)
        {
            AccessRequestEntity[] requests = TemporaryAccessManager.GetActiveAccessRequests(connectionSource.CurrentConnection.ID, SecurityManager.UserInfoID, true);
            if (requests == null || requests.Length < 1)
            {
                return;
            }

            if (requests.Length > 1)
            {
                return;
            }

            // The state cache, dashboard and view refresh only after a successful revoke.
            if (TemporaryAccessManager.RevokeTemporaryAccess(requests[0]))
            {
                ConnectionStateManager.RefreshConnectionStates();
                UIManager.FrmMain?.RefreshDashboard();
                UIManager.RefreshView();
            }
        }

        public static void SaveAsRootDashboardOverView()
        {
        }

        /// <summary>
        /// Looks the ID up in the data source engine, not the private vault; an unknown ID returns
        /// false and leaves the selection as it was.
        /// </summary>
        public static bool SelectConnection(string connectionId)
        {
            Connection conn = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionId);
            if (conn == null)
            {
                return false;
            }

            UIManager.FrmMain.SelectConnection(conn);
            return true;
        }

        public static void ShowAccessRequestList()
        {
            using (ViewTemporaryAccessRequestsWindow window = new ViewTemporaryAccessRequestsWindow())
            {
                window.Run();
                window.Destroy();
            }
        }

        public static void ShowForum()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteForum, TrackingManager.CampaignHelp);
        }

        public static void ShowHelp()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteHelp, TrackingManager.CampaignHelp);
        }

        public static void ShowHome()
        {
            TrackingManager.OpenUrl(ApplicationManager.Descriptor.WebSiteHome, TrackingManager.CampaignHelp);
        }

        /// <summary>
        /// Returns the window's Repository after Run without checking the response code;
        /// ChangeCurrentRepository treats null as no change.
        /// </summary>
        public static RepositoryEntity SelectRepository(RepositoryEntity current)
        {
            using (SelectRepositoryWindow window = new SelectRepositoryWindow(RepositoryManager.Repositories, current))
            {
                window.Run();

                RepositoryEntity newRepository = window.Repository;

                window.Destroy();
                return newRepository;
            }
        }

        /// <summary>
        /// Deletes the selection after a confirmation that lists the folders, entries,
        /// sub-connections, open to-dos and attachments affected, then selects the parent folder of
        /// what was selected.
        /// </summary>
        public static void DeleteConnections(IConnectionSource source)
        {
            Connection[] connectionsToDelete;
            if (string.IsNullOrEmpty(FilterManager.Filter))
            {
                // OrderByDescending with key 0 for folders and 1 for entries puts entries first
                // and folders last, then orders by folder path, so entries are removed before the
                // folders that hold them.
                connectionsToDelete = source.CurrentConnectionsWithGroups.OrderByDescending(t => t.ConnectionType == ConnectionType.Group ? 0 : 1).ThenBy(c => c.GroupMain).ToArray();
            }
            else
            {
                // With a filter active, the filtered selection is passed through FilterManager
                // before the same ordering.
                connectionsToDelete = FilterManager.GetAllConnectionsFromFilteredConnectionList(source.CurrentConnectionsWithGroups).OrderByDescending(t => t.ConnectionType == ConnectionType.Group ? 0 : 1).ThenBy(c => c.GroupMain).ToArray();
            }

            // The selection is captured before deleting, so the tree can move to a surviving
            // folder afterwards.
            Connection currentSelectedConnection = source.CurrentConnection;
            string currentSelectedGroup = source.CurrentGroup;
            bool currentSelectedIsGroup = source.IsGroupSelected;

            if (UIManager.ShowYesNoQuestionMessage(GetExtendedConfirmationMessage(source, connectionsToDelete)) != DialogResult.Yes)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Deleting);

            string gd = string.Empty;
            ConnectionRootType rootType = ConnectionRootType.None;

            if (currentSelectedConnection != null)
            {
                gd = currentSelectedConnection.GroupMain;
                rootType = ConnectionTypeService.GetConnectionRootType(currentSelectedConnection);
            }

            // If a folder was selected, the view moves to that folder's parent instead.
            if (currentSelectedIsGroup)
            {
                gd = EngineCurrencyManager.DataSourceEngine.FindParentGroup(currentSelectedGroup);
            }

            BaseConnectionDataSource dataSource = EngineCurrencyManager.CurrentUIEngine.DataSource;
            dataSource.BeginBatch();

            try
            {
                foreach (Connection connectionToDelete in connectionsToDelete)
                {
                    CanSaveResult canSave = SecurityManager.CanDelete(connectionToDelete);

                    // An entry without delete rights shows the access message and is skipped; the
                    // loop continues with the rest.
                    if (!canSave.Result)
                    {
                        UIManager.ShowAccessDenied(canSave);
                        continue;
                    }

                    if (connectionToDelete.Parent != null)
                    {
                        // Sub connections don't need to be removed from the N to N table

                        // Clear the Parent.Child, but don't clear child.parent
                        Connection parent = connectionToDelete.Parent;
                        // Each deleted child saves its parent once, so deleting two children of
                        // one parent saves that parent twice.
                        parent.RemoveChild(connectionToDelete);
                        ConnectionManager.SaveConnection(dataSource, parent, null, ConnectionDataSourceDestination.Default);
                        continue;
                    }

                    // An entry in several folders has its main-folder occurrence removed by
                    // default. Administrators, when isVirtualGroup holds, are asked whether to
                    // delete all occurrences instead.
                    if (connectionToDelete.Groups.Length > 1)
                    {
                        DialogResult response = DialogResult.No;

                        // isVirtualGroup is true when virtual folders are not allowed, or the main
                        // folder exists as a folder entry in the private vault (when current) or
                        // the data source.
                        bool isVirtualGroup = !ConnectionManager.DataSourceSettings.AllowVirtualGroups || (PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup(connectionToDelete.GroupMain, true) : EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(connectionToDelete.GroupMain, true)) != null;

                        if (SecurityManager.IsAdministrator && isVirtualGroup)
                        {
                            string message = string.Format(MsgResources.TheEntryXHasShortcutsItIsInYDifferentGroupsYouHaveToChooseToDeleteTheSelectedEntryOrAllOfThem, connectionToDelete.Name, connectionToDelete.Groups.Length);

                            response = UIService.ShowYesNoCancelMessage(null, message, UIResources.butDeleteThemAll, UIResources.butDeleteOnlyThisEntry, UIResources.butCancel);
                        }

                        // A Cancel answer matches no case and leaves the entry in place.
                        switch (response)
                        {
                                case DialogResult.Yes:
                                    ConnectionManager.DeleteConnection(dataSource, connectionToDelete);
                                    break;

                                case DialogResult.No:
                                    ConnectionManager.DeleteConnectionShortcut(dataSource, connectionToDelete);
                                    break;
                        }
                    }
                    else
                    {
                        ConnectionManager.DeleteConnection(dataSource, connectionToDelete);
                    }
                }
            }
            finally
            {
                // EndBatch and hiding the wait indicator run even when a delete throws.
                dataSource.EndBatch();
                UIManager.HideWaitProgress();
            }

            source.SelectGroup(gd, rootType);
            UIManager.FrmMain.RefreshView(false);
        }

        /// <summary>
        /// Favorites cannot change offline. With more than one favorites folder the user picks one,
        /// and cancel aborts. A folder selection adds the folder entry; otherwise each selected
        /// entry is added.
        /// </summary>
        public static void AddToLocalFavorite(IConnectionSource source)
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            // && binds tighter than ||, so this reads: source is null, or both the entry and the
            // entry-with-folder selections are null.
            if (source == null || source.CurrentConnection == null && source.CurrentConnectionWithGroup == null)
            {
                return;
            }

            string subFolder = string.Empty;

            if (FavoriteManager.Folders.Length > 1)
            {
                SelectFavoriteFolderWindow window = new SelectFavoriteFolderWindow();

                try
                {
                    if (window.Run() != (int)ResponseType.Ok)
                    {
                        return;
                    }

                    subFolder = window.CurrentCustomFolder;
                }
                finally
                {
                    window.Destroy();
                }
            }

            if (source.IsGroupSelected)
            {
                FavoriteManager.AddToFavorite(source.CurrentGroupConnection, subFolder);
            }
            else
            {
                foreach (Connection connection in source.CurrentConnections)
                {
                    FavoriteManager.AddToFavorite(connection, subFolder);
                }
            }

            source.RefreshView(false);
            UIManager.FrmMain.LoadAllConnectionView(true);
        }

        /// <summary>
        /// Removes the selected entries, or the selected folder, from local favorites and reloads
        /// the views.
        /// </summary>
        public static void RemoveFromLocalFavorite(IConnectionSource source)
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            if (source == null || source.CurrentConnection == null && source.CurrentConnectionWithGroup == null)
            {
                return;
            }

            if (source.IsGroupSelected)
            {
                FavoriteManager.RemoveFromFavorite(source.CurrentGroupConnection);
            }
            else
            {
                Connection[] allFavorites = FavoriteManager.GetFavorites(FavoriteView.Favorites);

                // Removing every favorite at once needs confirmation when the favorites view is
                // current and there are more than three. Example: four favorites all selected asks
                // first; three all selected do not.
                if (FavoriteManager.IsCurrent && source.CurrentConnections.Length == allFavorites.Length && allFavorites.Length > 3)
                {
                    if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToRemoveAllYourFavorites, false, MessageBoxIcon.Asterisk))
                    {
                        return;
                    }
                }

                foreach (Connection con in source.CurrentConnections)
                {
                    FavoriteManager.RemoveFromFavorite(con);
                }
            }

            source.RefreshView(false);
            UIManager.FrmMain.LoadAllConnectionView(true);
        }

        /// <summary>
        /// Shows the add-entry picker, fills an empty folder with the main window's current folder,
        /// opens the editor and adds the entry on Accept. AddDataEntry, AddDocumentEntry and
        /// AddGroup follow the same steps.
        /// </summary>
        public static void AddCredential(IConnectionSource source, bool refresh)
        {
            Connection connectionSel = source?.CurrentConnection;

            if (!SecurityManager.AllowAdd || !ConnectionManager.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            // The ?. with == false means a null selection passes; only an explicit
            // AllowAddEntryInGroup of false blocks.
            if (connectionSel?.GroupDetails.AllowAddEntryInGroup == false)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            AddConnectionWindow window = new AddConnectionWindow();

            if (window.Run() != (int)ResponseType.Accept)
            {
                window.Destroy();
                return;
            }

            Connection conn = window.SelectedConnection;
            window.Destroy();

            if (string.IsNullOrEmpty(conn.Group))
            {
                conn.Group = UIManager.FrmMain.CurrentGroup;
            }

            BaseConnectionSettingsWindow window2 = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.Default, true, true, false);

            ResponseType response = (ResponseType)window2.Run();
            window2.Destroy();

            if (response != ResponseType.Accept)
            {
                window2.Destroy();
                return;
            }

            // Adds to DataSourceService.DataSource; with refresh true the view reloads and the new
            // entry is selected.
            ConnectionManager.AddConnection(DataSourceService.DataSource, conn, false, false, false);

            if (refresh)
            {
                AfterAddRefresh(conn);
            }
        }

        public static void AddDataEntry(IConnectionSource source, bool refresh)
        {
            Connection connectionSel = source?.CurrentConnection;

            if (!SecurityManager.AllowAdd || !ConnectionManager.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (connectionSel?.GroupDetails.AllowAddEntryInGroup == false)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            AddConnectionWindow window = new AddConnectionWindow();

            if (window.Run() != (int)ResponseType.Accept)
            {
                window.Destroy();
                return;
            }

            Connection conn = window.SelectedConnection;
            window.Destroy();

            if (string.IsNullOrEmpty(conn.Group))
            {
                conn.Group = UIManager.FrmMain.CurrentGroup;
            }

            BaseConnectionSettingsWindow window2 = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.Default, true, true, false);
            ResponseType response = (ResponseType)window2.Run();
            window2.Destroy();

            if (response != ResponseType.Accept)
            {
                window2.Destroy();
                return;
            }

            ConnectionManager.AddConnection(DataSourceService.DataSource, conn, false, false, false);

            if (refresh)
            {
                AfterAddRefresh(conn);
            }
        }

        /// <summary>
        /// Adds a prepared entry, optionally through the editor first. The private flag is taken
        /// from the current vault only when prompting; without a prompt the entry keeps its own
        /// flag. The subscription check runs before any editor.
        /// </summary>
        public static AddActionResult AddConnection(Connection connection, bool refresh, bool prompt = true, bool isInBatch = false)
        {
            if (connection == null)
            {
                return new AddActionResult(false);
            }

            if (!CheckTypeSupported(connection.ConnectionType))
            {
                return new AddActionResult(false);
            }

            if (prompt)
            {
                connection.IsPrivate = PrivateConnectionManager.IsCurrent;

                BaseConnectionSettingsWindow window = ConnectionEditorManager.GetEditor(connection, ConnectionEditMode.Default, true, true, false);

                try
                {
                    if (window.Run() != (int)ResponseType.Accept)
                    {
                        return new AddActionResult(false);
                    }
                }
                finally
                {
                    window.Destroy();
                }
            }

            ConnectionManager.AddConnection(ConnectionManager.DataSource, connection, false, false, false);

            if (refresh)
            {
                AfterAddRefresh(connection);
            }

            return new AddActionResult(true);
        }

        /// <summary>
        /// Main add command. Web-browser additions use a template path; otherwise the user may
        /// choose a sub-connection of the selected entry, then picks types in the add window, which
        /// may create several entries.
        /// </summary>
        public static void AddEntry(IConnectionSource source, AddConnectionType addType = AddConnectionType.All)
        {
            if (addType == AddConnectionType.WebBrowser)
            {
                AddLoginWeb(source);
                return;
            }

            bool isChild = false;

            // The sub-connection question is skipped when only data entries are being added.
            if (CanAddChild(source) && addType != AddConnectionType.DataEntries && addType != AddConnectionType.DataEntry)
            {
                switch (UIManager.ShowYesNoCancelMessage(ImageResources.ApplicationRDMLarge, string.Format(MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession, source.CurrentConnection.NameExpanded), UIResources.butNewSubConnection, UIResources.butNewEntry, UIResources.butCancel))
                {
                    case DialogResult.Yes:
                        isChild = true;
                        break;
                    case DialogResult.No:
                        break;
                    default:
                        return;
                }
            }

            using (AddConnectionWindow window = new AddConnectionWindow())
            {
                window.IsChild = isChild;
                window.CanLoadImportTypes = false;
                window.AddConnectionType = addType;

                if (source != null)
                {
                    window.CurrentConnectionForTemplates = source.CurrentConnectionWithGroup;
                }

                try
                {
                    bool error = false;
                    bool iteration = true;

                    if (window.Run() != (int)ResponseType.Accept)
                    {
                        return;
                    }

                    // The outer loop repeats while the last added entry asks for another. The
                    // inner loop runs AddBatch times, taking a fresh list from the window each
                    // time, and a refused add stops both loops.
                    while (iteration)
                    {
                        iteration = false;

                        for (int i = 0; i < window.AddBatch; i++)
                        {
                            Connection[] conns = window.GetList();
                            if (conns.IsNullOrEmpty())
                            {
                                return;
                            }

                            foreach (Connection conn in conns)
                            {
                                // For a sub-connection only the first entry of the first list is
                                // used: it is added under the selected entry and the method
                                // returns, skipping the notification below.
                                if (window.IsChild && source != null)
                                {
                                    AddSubConnection(source.CurrentConnection, conn, true);
                                    return;
                                }

                                // Entries created in the global repository are moved into the
                                // current repository.
                                if (conn.RepositoryID == RepositoryManager.GlobalRepositoryID.ToString())
                                {
                                    conn.RepositoryID = RepositoryManager.RepositoryID;
                                }

                                PrepareAddConnection(source, conn);
                                AddActionResult result = AddConnection(conn, true, true, window.AddBatch > 1);

                                if (!result.Result)
                                {
                                    error = true;
                                    iteration = false;
                                    break;
                                }

                                iteration = result.CreateAnother;
                            }

                            if (error)
                            {
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    window.Destroy();
                }

                if (source == null)
                {
                    return;
                }

                source.NotifyCurrentConnectionListChanged();
            }
        }

        /// <summary>
        /// With an expired subscription, the result of the expiry message is returned and nothing
        /// is added. On Accept the parent is saved with the new child appended.
        /// </summary>
        public static bool AddSubConnection(Connection parent, Connection connection, bool refresh)
        {
            if (connection == null)
            {
                return false;
            }

            if (ConnectionManager.DataSource.IsExpired)
            {
                return UIManager.ShowExpiredSubscriptionMessage();
            }

            BaseConnectionSettingsWindow window = ConnectionEditorManager.GetEditor(connection, ConnectionEditMode.AddSubConnection, true, true, false);

            ResponseType response = (ResponseType)window.Run();
            window.Destroy();

            if (response != ResponseType.Accept)
            {
                return false;
            }

            parent.AddChild(connection);
            ConnectionManager.SaveConnection(ConnectionManager.DataSource, parent, null, ConnectionDataSourceDestination.Default);

            if (refresh)
            {
                AfterAddRefresh(connection);
            }

            return true;
        }

        /// <summary>
        /// Requires sub-connection support and edit rights on the selected entry, then an entry
        /// (not a folder or the root) that is a session, data entry, contact or session-script
        /// tool.
        /// </summary>
        public static bool CanAddChild(IConnectionSource source)
        {
            if (source == null || !SubConnectionManager.IsSupported || !SecurityManager.CanEdit(source.CurrentConnection).Result)
            {
                return false;
            }

            return !source.IsGroupSelected && !source.IsConnectionRootSelected && source.CurrentConnection != null
                   && (ConnectionDefinitionManager.IsSessionType(source.CurrentConnection) || ConnectionDefinitionManager.IsDataEntryType(source.CurrentConnection) || ConnectionDefinitionManager.IsContactType(source.CurrentConnection) || ConnectionDefinitionManager.IsSessionScriptToolType(source.CurrentConnection));
        }

        public static void AddDocumentEntry(IConnectionSource source, bool refresh)
        {
            Connection connectionSel = source?.CurrentConnection;

            if (!SecurityManager.AllowAdd || !ConnectionManager.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (connectionSel?.GroupDetails.AllowAddEntryInGroup == false)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            AddConnectionWindow window = new AddConnectionWindow();

            if (window.Run() != (int)ResponseType.Accept)
            {
                window.Destroy();
                return;
            }

            Connection conn = window.SelectedConnection;
            window.Destroy();

            if (string.IsNullOrEmpty(conn.Group))
            {
                conn.Group = UIManager.FrmMain.CurrentGroup;
            }

            BaseConnectionSettingsWindow window2 = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.Default, true, true, false);
            ResponseType response = (ResponseType)window2.Run();
            window2.Destroy();

            if (response != ResponseType.Accept)
            {
                window2.Destroy();
                return;
            }

            ConnectionManager.AddConnection(DataSourceService.DataSource, conn, false, false, false);

            if (refresh)
            {
                AfterAddRefresh(conn);
            }
        }

        /// <summary>
        /// Creates a fresh entry of the picked type in the folder that was current before the
        /// picker opened, rather than using the picker's own entry object.
        /// </summary>
        public static void AddConnection(IConnectionSource source, bool refresh)
        {
            Connection connectionSel = source?.CurrentConnection;

            if (!SecurityManager.AllowAdd || !ConnectionManager.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (connectionSel?.GroupDetails.AllowAddEntryInGroup == false)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            AddConnectionWindow window = new AddConnectionWindow();

            string currentGroup = UIManager.FrmMain.CurrentGroup;

            if (window.Run() != (int)ResponseType.Accept)
            {
                window.Destroy();
                return;
            }

            Connection conn = ConnectionManager.CreateNewConnection(currentGroup, string.Empty, window.SelectedConnection.ConnectionType);
            window.Destroy();

            BaseConnectionSettingsWindow window2 = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.Default, true, true, false);
            ResponseType response;

            // Reject responses run the editor again; Cancel discards the new entry.
            do
            {
                response = (ResponseType)window2.Run();
            } while (response == ResponseType.Reject);

            if (response == ResponseType.Cancel)
            {
                window2.Destroy();
                return;
            }

            window2.Destroy();

            ConnectionManager.AddConnection(DataSourceService.DataSource, conn, false, false, false);

            if (refresh)
            {
                AfterAddRefresh(conn);
            }
        }

        /// <summary>
        /// Variant whose sub-connection question has buttons ordered new sub-connection, cancel,
        /// new entry. No therefore means cancel here, and the third button (Cancel) continues as a
        /// new entry.
        /// </summary>
        public static void AddEntry(IConnectionSource source, bool refresh)
        {
            Connection connectionSel = source?.CurrentConnection;

            if (!SecurityManager.AllowAdd || !ConnectionManager.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (connectionSel?.GroupDetails.AllowAddEntryInGroup == false)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            bool isChild = false;

            if (connectionSel != null && SubConnectionManager.IsSupported && SecurityManager.CanEdit(connectionSel).Result)
            {
                if (ConnectionDefinitionManager.IsSessionType(connectionSel) || ConnectionDefinitionManager.IsDataEntryType(connectionSel) || ConnectionDefinitionManager.IsContactType(connectionSel) || ConnectionDefinitionManager.IsSessionScriptToolType(connectionSel))
                {
                    switch (UIManager.ShowYesNoCancelMessage(ImageResources.ApplicationRDMLarge, string.Format(MsgResources.PleaseChooseEitherToCreateASubConnectionOfXOrANewSession, connectionSel.NameExpanded), UIResources.butNewSubConnection, UIResources.butCancel, UIResources.butNewEntry))
                    {
                        case DialogResult.Yes:
                            isChild = true;
                            break;
                        case DialogResult.No:
                            return;
                    }
                }
            }

            AddConnectionWindow window = new AddConnectionWindow();

            // The folder is read from the source before the picker opens; an entry without a
            // folder is placed there.
            string currentGroup = source.CurrentGroup;

            if (window.Run() != (int)ResponseType.Accept)
            {
                window.Destroy();
                return;
            }

            Connection conn = window.SelectedConnection;
            window.Destroy();

            if (conn == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(conn.Group))
            {
                conn.Group = currentGroup;
            }

            switch (conn.ConnectionType)
            {
                case ConnectionType.Group:
                    GroupConnectionTypeManager.Find(conn.GroupDetails.GroupType, conn.GroupDetails.ConnectionSubType);
                    break;
                case ConnectionType.DataEntry:
                    DataEntryConnectionTypeManager.Find(conn.DataEntry.CommonConnectionType(), conn.DataEntry.CommonConnectionSubType());
                    break;
                case ConnectionType.Contact:
                    ContactTypeManager.Find(conn.MetaInformation.ContactType, conn.MetaInformation.ConnectionSubType);
                    break;
                case ConnectionType.Credential:
                    CredentialTypeManager.Find(conn.Credentials.CredentialType, conn.Credentials.ConnectionSubType);
                    break;
                case ConnectionType.Sync:
                    SyncTypeManager.Find(conn.Sync.SyncType, conn.Sync.ConnectionSubType);
                    break;
                case ConnectionType.Tools:
                    SessionToolTypeManager.Find(conn.Tools.ConnectionType, conn.Tools.ConnectionSubType);
                    break;
                case ConnectionType.Document:
                    DocumentTypeService.Find(conn.Document.DocumentType, conn.Document.ConnectionSubType);
                    break;
                case ConnectionType.None:
                    // This is very legacy code, but it's better than crashing.
                    return;
                default:
                    ConnectionTypeManager.Find(conn.ConnectionType, conn.ConnectionSubType);
                    break;
            }

            BaseConnectionSettingsWindow window2 = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.Default, true, true, false);
            ResponseType response;


            do
            {
                response = (ResponseType)window2.Run();
            } while (response == ResponseType.Reject);
            window2.Destroy();

            if (response == ResponseType.Cancel)
            {
                window2.Destroy();
                return;
            }

            window2.Destroy();

            // A sub-connection is appended to the selected entry and the parent saved; otherwise
            // the entry is added as a new entry.
            if (isChild)
            {
                connectionSel.AddChild(conn);
                ConnectionManager.SaveConnection(ConnectionManager.DataSource, connectionSel, null, ConnectionDataSourceDestination.Default);
            }
            else
            {
                ConnectionManager.AddConnection(DataSourceService.DataSource, conn, false, false, false);
            }

            if (refresh)
            {
                AfterAddRefresh(conn);
            }
        }

        public static void AddGroup(IConnectionSource source, bool refresh)
        {
            Connection connectionSel = source?.CurrentConnection;

            if (!SecurityManager.AllowAdd || !ConnectionManager.IsReady)
            {
                UIManager.ShowErrorMessage(MsgResources.AccessDenied);
                return;
            }

            if (connectionSel?.GroupDetails.AllowAddEntryInGroup == false)
            {
                UIManager.ShowErrorMessage(MsgResources.AddingEntryIsNotAllowedInThisGroup);
                return;
            }

            AddConnectionWindow window = new AddConnectionWindow();

            if (window.Run() != (int)ResponseType.Accept)
            {
                window.Destroy();
                return;
            }

            Connection conn = window.SelectedConnection;
            window.Destroy();

            if (string.IsNullOrEmpty(conn.Group))
            {
                conn.Group = UIManager.FrmMain.CurrentGroup;
            }

            BaseConnectionSettingsWindow window2 = ConnectionEditorManager.GetEditor(conn, ConnectionEditMode.Default, true, true, false);

            ResponseType response = (ResponseType)window2.Run();
            window2.Destroy();

            if (response != ResponseType.Accept)
            {
                window2.Destroy();
                return;
            }

            ConnectionManager.AddConnection(DataSourceService.DataSource, conn, false, false, false);

            if (refresh)
            {
                AfterAddRefresh(conn);
            }

            window2.Destroy();
        }

        /// <summary>
        /// Replaces the stored file of a document entry with one chosen from disk. Hyperlink
        /// documents have no stored file and are skipped. The picker filter lists the extensions
        /// the document type accepts.
        /// </summary>
        public static void UpdateDocument(IConnectionSource source)
        {
            if (source.CurrentConnection == null)
            {
                return;
            }

            if (source.CurrentConnection.Document.DocumentDataMode == DocumentDataMode.HyperLink)
            {
                return;
            }

            FileFilter filter = new FileFilter();

            foreach (String ext in DocumentTypeService.GetFilter(source.CurrentConnection))
            {
                filter.AddPattern("*." + ext);
            }

            FileChooserDialog frm;

            frm = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.butCancel, ResponseType.Cancel, UIResources.butSelect, ResponseType.Ok)
            {
                Filter = filter
            };

            // Only the first chosen file is used; an empty choice returns.
            if (frm.Run() == (int)ResponseType.Ok)
            {
                if (frm.Filenames.Length == 0)
                {
                    return;
                }

                ConnectionManager.UpdateDocument(source.CurrentConnection, frm.Filenames[0]);

                source.RefreshView(false);
            }

            frm.Destroy();
        }

        /// <summary>
        /// Saves a document entry's content to a chosen file and logs the export. Returns
        /// ExportFailed for non-documents, unknown document types, binary content while offline, or
        /// when no bytes are produced. Returns Cancelled when the dialog is dismissed or no file
        /// name is given.
        /// </summary>
        public static ExportDocumentResult ExportDocumentAs(IConnectionSource source, bool openFolder = true)
        {
            if (source.CurrentConnection == null || source.CurrentConnection.ConnectionType != ConnectionType.Document)
            {
                return ExportDocumentResult.ExportFailed;
            }

            if (DocumentTypeService.Find(source.CurrentConnection) == null)
            {
                return ExportDocumentResult.ExportFailed;
            }

            if (OfflineManager.IsOffline && source.CurrentConnection.Document.DocumentDataMode == DocumentDataMode.Base64Binary)
            {
                return ExportDocumentResult.ExportFailed;
            }

            ExportDocumentResult result = ExportDocumentResult.Cancelled;
            FileFilter filter = new FileFilter();

            foreach (String ext in DocumentTypeService.GetFilter(source.CurrentConnection))
            {
                filter.AddPattern("*." + ext);
            }

            FileChooserDialog frm = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Save, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblSave, ResponseType.Accept)
            {
                Filter = filter,
                CurrentName = source.CurrentConnection.Document.Filename
            };

            try
            {
                if (frm.Run() == (int)ResponseType.Accept)
                {
                    if (string.IsNullOrEmpty(frm.Filename))
                    {
                        return ExportDocumentResult.Cancelled;
                    }

                    byte[] byteArr = DocumentTypeService.ExportDocumentToBytes(source.CurrentConnection);

                    if (byteArr == null)
                    {
                        return ExportDocumentResult.ExportFailed;
                    }

                    File.WriteAllBytes(frm.File.Path, byteArr);

                    if (openFolder)
                    {
                        FileManager.BrowseFolder(FileUtils.GetDirectoryName(frm.Filename));
                    }

                    LogManager.LogConnectionInformation(new LogConnectionInformationInfo(source.CurrentConnection, ConnectionManager.DataSourceID, source.CurrentConnection.RepositoryID, MsgResources.LogDocumentExported), true);
                    result = ExportDocumentResult.Success;
                }
            }
            finally
            {
                frm.Destroy();
            }

            return result;
        }

        /// <summary>
        /// Only XML-file data sources have a master key. The old key sits in OldMasterKey while the
        /// file is saved with the new one, then is cleared. If the data source does not prompt for
        /// the key, the new key is also kept as the stored password.
        /// </summary>
        public static bool ChangeMasterKey()
        {
            BaseXmlConnectionDataSource xmlDataSource = ConnectionManager.DataSource as BaseXmlConnectionDataSource;

            if (xmlDataSource == null)
            {
                return false;
            }

            ChangeMasterKeyWindow window = new ChangeMasterKeyWindow();

            if (window.Run() == (int)ResponseType.Cancel)
            {
                window.Destroy();
                return false;
            }

            xmlDataSource.OldMasterKey = xmlDataSource.MasterKey;
            xmlDataSource.MasterKey = window.MasterKey.ToSecureString();

            if (!xmlDataSource.PromptForMasterKeyPassword)
            {
                xmlDataSource.MasterKeyPassword = xmlDataSource.MasterKey.FromSecureString();
            }

            xmlDataSource.SaveConnection();
            xmlDataSource.OldMasterKey = null;
            OptionManager.SaveOptions(false);

            window.Destroy();

            return true;
        }

        /// <summary>
        /// The third argument is true only when the logged user is a secret-type server user; a
        /// null Security or user makes it false.
        /// </summary>
        public static void ChangePassword()
        {
            if (!SecurityManager.HasSecurityManagement() || !ConnectionManager.DataSource.Security.IsChangePasswordAllowed)
            {
                return;
            }

            UIManager.ShowChangePassword(ConnectionManager.DataSource.Security, null, ConnectionManager.DataSource.Security?.GetUser()?.UserSecurity.ServerUserType == ServerUserType.Secret, true);
        }

        public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            UIManager.ShowLogFile(text, fileName, scrollToEnd, canClear);
        }

        public static void ApplicationLogs()
        {
            EmbeddedViewManager.OpenEmbeddedLogView();
        }

        public static void EditMyPersonalPrivateKey()
        {
            TemplateManager.EditMyPersonalPrivateKey();
        }

        /// <summary>
        /// Opens at the requested section; options are saved and the data source list refreshes
        /// only after Ok.
        /// </summary>
        public static void DataSourceSystemSettings(DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.Sessions)
        {
            DataSourceSettingsWindow settingsWindow = new DataSourceSettingsWindow(ConnectionManager.DataSource);
            settingsWindow.OpenedSection = dataSourceSettingsOpenedSection;

            if (settingsWindow.Run() != (int)ResponseType.Ok)
            {
                settingsWindow.Destroy();
                return;
            }

            OptionManager.SaveOptions(false);
            settingsWindow.Destroy();
            UIManager.FrmMain.RefreshDataSources();
        }

        public static void DataSourceSystemPermissions()
        {
            DataSourcePermissionsWindow f2 = new DataSourcePermissionsWindow(ConnectionManager.DataSource);

            if (f2.Run() != (int)ResponseType.Ok)
            {
                f2.Destroy();
                return;
            }

            f2.Destroy();
            UIManager.FrmMain.RefreshDataSources();
        }

        /// <summary>
        /// Fills an empty folder path from the source's current folder; a folder already set is
        /// kept.
        /// </summary>
        public static void PrepareAddConnection(IConnectionSource source, Connection connection)
        {
            if (source == null || connection == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(connection.Group))
            {
                connection.Group = source.CurrentGroup;
            }
        }

        public static void SecurityGroupsManagement()
        {
            ShowSecurityManagement(SecurityManagementOpenMode.Groups);
        }

        public static void UsersManagement()
        {
            ShowSecurityManagement(SecurityManagementOpenMode.Users);
        }

        public static void UserGroupsManagement()
        {
            ShowSecurityManagement(SecurityManagementOpenMode.UserGroups);
        }

        /// <summary>
        /// Runs RefreshAllVaults through ThreadManager.Invoke when the data source supports the
        /// startup prompt; offline or not ready, nothing happens.
        /// </summary>
        public static void DoPromptRefreshAllVaults()
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            if (!DataSourceManager.IsReady)
            {
                return;
            }

            if (ConnectionManager.DataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported)
            {
                ThreadManager.Invoke(() => { RefreshAllVaults(); });
            }
        }

        /// <summary>
        /// Loads every repository by switching to each in turn and then back to the one that was
        /// current. Needs more than one repository and, unless forced, the startup option and a
        /// user confirmation.
        /// </summary>
        public static void RefreshAllVaults(bool force = false)
        {
            if (!OfflineManager.AllowOffline(OfflineMode.IfAvailable))
            {
                return;
            }

            if (!force && !ConnectionManager.DataSourceSettings.PromptRefreshAllVaultsOnStartup)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.RefreshingAllVaults);

            RepositoryEntity[] repositories = RepositoryManager.Repositories;

            if (repositories.IsNullOrEmpty())
            {
                return;
            }

            if (repositories.Length <= 1)
            {
                return;
            }

            if (!force && !UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToRefreshAllVaults, false, MessageBoxIcon.Asterisk))
            {
                return;
            }

            try
            {
                RepositoryEntity currentRepo = RepositoryManager.Repository;
                // The current repository is skipped in the loop and switched to last, so the call
                // ends in the repository it started in.
                foreach (RepositoryEntity rep in repositories)
                {
                    if (rep.ID != currentRepo.ID)
                    {
                        RepositoryManager.ChangeRepository(rep.ID);
                    }
                }

                RepositoryManager.ChangeRepository(currentRepo.ID);
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// Returns whether BackupManager is connected after the subscription window closes.
        /// </summary>
        public static bool ViewBackupSubscription()
        {
            RDMOBackupSubscriptionWindow subscriptionViewWindow = new RDMOBackupSubscriptionWindow();
            subscriptionViewWindow.Run();
            subscriptionViewWindow.Destroy();

            UIManager.FrmMain.SetControlStates();

            return BackupManager.IsConnected;
        }

        /// <summary>
        /// When no backup name is configured, the subscription window is offered once; still
        /// unconfigured means stop. The backup holds the root entry followed by every connection,
        /// with the UI engine's entry count.
        /// </summary>
        public static void ExecuteBackup()
        {
            if (!BackupManager.EnsureReady())
            {
                return;
            }

            if (!BackupManager.IsConfigured)
            {
                UIManager.ShowMessage(MsgResources.NoBackupNameConfigured);
                ViewBackupSubscription();

                if (!BackupManager.IsConfigured)
                {
                    return;
                }
            }

            List<Connection> cons = new List<Connection>();
            cons.Add(RootConnectionManager.RootConnection);
            cons.AddRange(ConnectionManager.Connections);

            BackupManager.BackupForce(ConnectionManager.DataSource, cons.ToArray(), EngineCurrencyManager.CurrentUIEngine.Stats.EntryCount);
            UIManager.ShowMessage(MsgResources.BackupCreated);
        }

        /// <summary>
        /// Lets the user pick one backup from the history, then runs the restore wizard for it; the
        /// view refreshes only when the wizard returns Ok.
        /// </summary>
        public static void ShowBackupHistory(RDMOBackupHistoryWindow.BackupHistoryMode mode = RDMOBackupHistoryWindow.BackupHistoryMode.Manage)
        {
            if (!BackupManager.EnsureReady())
            {
                return;
            }

            if (!BackupManager.IsConfigured)
            {
                UIManager.ShowMessage(MsgResources.NoBackupNameConfigured);
                ViewBackupSubscription();

                if (!BackupManager.IsConfigured)
                {
                    return;
                }
            }

            RDMOBackupHistoryWindow backupHistoryWindow = new RDMOBackupHistoryWindow(mode);
            backupHistoryWindow.LoadBackupHistory(BackupManager.DestinationName);

            RDMOBackupHistory selectedBackupHistory = null;

            try
            {
                if (backupHistoryWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                selectedBackupHistory = backupHistoryWindow.SelectedBackupHistory[0];
            }
            finally
            {
                backupHistoryWindow.Destroy();
            }

            if (selectedBackupHistory == null)
            {
                return;
            }

            RDMOBackupRestoreWizardWindow restoreBackupWindow = new RDMOBackupRestoreWizardWindow(selectedBackupHistory);

            if (restoreBackupWindow.Run() == (int)ResponseType.Ok)
            {
                UIManager.RefreshView();
            }

            restoreBackupWindow.Destroy();
        }

        public static void ShowBackupRestoreWizard()
        {
            ShowBackupHistory(RDMOBackupHistoryWindow.BackupHistoryMode.Restore);
        }

        /// <summary>
        /// Builds a default web-browser data entry template, places it in the source's folder and
        /// adds it through the editor with refresh.
        /// </summary>
        private static void AddLoginWeb(IConnectionSource source)
        {
            Connection connection = TemplateManager.CreateDefaultTypeTemplate(DataEntryConnectionType.WebBrowser, null, false, string.Empty);
            PrepareAddConnection(source, connection);
            AddConnection(connection, true);
        }

        /// <summary>
        /// Offline, the all-connections view is also reloaded. A new folder is selected by its
        /// path, anything else as an entry.
        /// </summary>
        private static void AfterAddRefresh(Connection connection)
        {
            UIManager.FrmMain.RefreshView(false);

            if (OfflineManager.IsOffline)
            {
                UIManager.FrmMain.LoadAllConnectionView(true);
            }

            if (connection.ConnectionType == ConnectionType.Group)
            {
                UIManager.FrmMain.SelectGroup(connection.Group, ConnectionRootType.None);
            }
            else
            {
                UIManager.FrmMain.SelectConnection(connection);
            }
        }

        /// <summary>
        /// Generic domain copy for non-data entries: re-checks CanCopyDomain, asks for the audit
        /// comment (cancel returns), runs the status check with its second argument true, copies
        /// ExtractDomain(true) securely, records the copy and checks the entry in if it was
        /// automatically checked out.
        /// </summary>
        private static void CopyConnectionDomain(Connection connection)
        {
            if (!CanCopyDomain(connection))
            {
                return;
            }

            if (connection == null || connection.ConnectionType == ConnectionType.DataEntry)
            {
                return;
            }

            OpenSessionComment message;

            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return;
            }

            if (ClipboardManager.CopySecure(connection.ExtractDomain(true)))
            {
                DataEntryConnectionTypeManager.TouchCopyDomain(connection, message);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Same sequence for the password, with ProcessStatus called without its second argument;
        /// the copy is recorded only when the secure clipboard call succeeds.
        /// </summary>
        private static void CopyConnectionPassword(Connection connection)
        {
            if (!CanCopyPassword(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            OpenSessionComment message; 
            
            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            if (ClipboardManager.CopySecure(connection.ExtractPassword(true)))
            {
                DataEntryConnectionTypeService.TouchCopyPassword(connection, message);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }
        
        /// <summary>
        /// Credential entries resolve through their resolver on a clone, and the resolver's
        /// description is passed as the prompt when recording the copy. A failed resolve is logged
        /// and ends the action without copying or checking in.
        /// </summary>
        private static void CopyConnectionUserName(Connection connection)
        {
            if (!CanCopyUserName(connection))
            {
                return;
            }

            if (connection == null || connection.ConnectionType == ConnectionType.DataEntry)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            OpenSessionComment message;

            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            string userName;
            string prompt = string.Empty;

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialInfo credentialInfo = null;

                try
                {
                    credentialInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, false), connection.ID.ToString(), CredentialRepositoryDestination.Default);
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                }

                if (credentialInfo == null)
                {
                    return;
                }

                prompt = credentialInfo.Description;
                userName = credentialInfo.UserName;
            }
            else
            {
                userName = connection.ExtractUserName(true);
            }

            if (ClipboardManager.CopySecure(userName))
            {
                DataEntryConnectionTypeService.TouchCopyUserName(connection, message, prompt);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Copies user name and password in one two-item secure clipboard call. For credential
        /// entries the user name comes from the resolver but the password from ExtractPassword.
        /// </summary>
        private static void CopyConnectionUserNamePassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (!CanCopyUserName(connection) && !CanCopyPassword(connection))
            {
                return;
            }

            OpenSessionComment message; 
            
            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            string prompt = string.Empty;
            string userName;

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialInfo credentialInfo = null;

                try
                {
                    credentialInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, false), connection.ID.ToString(), CredentialRepositoryDestination.Default);
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                }

                if (credentialInfo == null)
                {
                    return;
                }

                prompt = credentialInfo.Description;
                userName = credentialInfo.UserName;
            }
            else
            {
                userName = connection.ExtractUserName(true);
            }

            string password = connection.ExtractPassword(true);

            if (ClipboardManager.CopySecure(new string[] { userName, password }))
            {
                // Only the password copy is recorded, with the resolver description as its prompt.
                DataEntryConnectionTypeService.TouchCopyPassword(connection, message, prompt);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.RibbonCopyUserNamePasswordLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Data-entry counterpart of CopyConnectionDomain; here ProcessStatus runs without its
        /// second argument.
        /// </summary>
        private static void CopyDataEntryDomain(Connection connection)
        {
            if (!CanCopyDomain(connection))
            {
                return;
            }

            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            OpenSessionComment message;

            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            if (ClipboardManager.CopySecure(connection.ExtractDomain(true)))
            {
                DataEntryConnectionTypeService.TouchCopyDomain(connection, message);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.DomainWasCopiedInTheClipboard, ImageResources.RibbonCopyDomainLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Data-entry counterpart of CopyConnectionUserName, copying ExtractUserName(true)
        /// directly.
        /// </summary>
        private static void CopyDataEntryUserName(Connection connection)
        {
            if (!CanCopyUserName(connection))
            {
                return;
            }

            if (connection == null || connection.ConnectionType != ConnectionType.DataEntry)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            OpenSessionComment message;

            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            if (ClipboardManager.CopySecure(connection.ExtractUserName(true)))
            {
                DataEntryConnectionTypeService.TouchCopyUserName(connection, message);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }
        
        /// <summary>
        /// Here the status check runs before the audit-comment prompt, and administrator-only
        /// passwords are refused before extraction. Both the user name and password copies are
        /// recorded.
        /// </summary>
        private static void CopyDataEntryUserNameAndPassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!CanCopyUserName(connection) && !CanCopyPassword(connection))
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.DataEntry)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            OpenSessionComment message;

            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !SecurityManager.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return;
            }

            string userName = connection.ExtractUserName(true);
            string password = connection.ExtractPassword(true);

            if (ClipboardManager.CopySecure(new string[] { userName, password }))
            {
                DataEntryConnectionTypeService.TouchCopyUserName(connection, message);
                DataEntryConnectionTypeService.TouchCopyPassword(connection, message);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.RibbonCopyUserNamePasswordLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// For credential and folder entries. Credential entries take the password from the
        /// resolver, while the user name comes from ExtractUserName in both cases.
        /// </summary>
        private static void CopyEntryUserNameAndPassword(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            if (!CanCopyUserName(connection) && !CanCopyPassword(connection))
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.Credential && connection.ConnectionType != ConnectionType.Group)
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            OpenSessionComment message;

            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection, true))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !SecurityManager.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return;
            }

            string password;
            string prompt = string.Empty;

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialInfo credentialInfo = null;

                try
                {
                    credentialInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, false), connection.ID.ToString(), CredentialRepositoryDestination.Default);
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                }

                if (credentialInfo == null)
                {
                    return;
                }

                password = credentialInfo.Password;
                prompt = credentialInfo.Description;
            }
            else
            {
                password = connection.ExtractPassword(true);
            }

            string userName = connection.ExtractUserName(true);

            if (ClipboardManager.CopySecure(new string[] { userName, password }))
            {
                DataEntryConnectionTypeService.TouchCopyUserName(connection, message, prompt);
                DataEntryConnectionTypeService.TouchCopyPassword(connection, message, prompt);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameAndPasswordWereCopiedToTheClipboard, ImageResources.RibbonCopyUserNamePasswordLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Handles credential, data and folder entries for CopyPassword. Administrator-only
        /// data-entry passwords are refused with a warning, and credential entries resolve through
        /// their resolver with its description as the prompt.
        /// </summary>
        private static void DoCopyEntryPassword(Connection connection)
        {
            if (!CanCopyPassword(connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.Credential && connection.ConnectionType != ConnectionType.DataEntry && connection.ConnectionType != ConnectionType.Group)
            {
                return;
            }

            OpenSessionComment message;

            try
            {
                message = ConnectionManager.GetMessagePasswordViewed(connection);
            }
            catch (UserCancelConnectionException)
            {
                return;
            }

            if (!ConnectionStatusUIManager.ProcessStatus(connection))
            {
                return;
            }

            if (connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.PasswordForAdministrator && !SecurityManager.IsAdministrator)
            {
                UIManager.ShowWarningMessage(MsgResources.ThePasswordIsOnlyAvailableForAnAdministrator);
                return;
            }

            string password;
            string prompt = string.Empty;

            if (connection.ConnectionType == ConnectionType.Credential)
            {
                CredentialInfo credentialInfo = null;

                try
                {
                    credentialInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, false), connection.ID.ToString(), CredentialRepositoryDestination.Default);
                }
                catch (Exception e)
                {
                    LogManager.LogDebug(e);
                }

                if (credentialInfo == null)
                {
                    return;
                }

                prompt = credentialInfo.Description;
                password = credentialInfo.Password;
            }
            else
            {
                password = connection.ExtractPassword(true);
            }

            if (ClipboardManager.CopySecure(password))
            {
                DataEntryConnectionTypeService.TouchCopyPassword(connection, message, prompt);
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
            }

            if (ConnectionStateManager.IsAutomaticCheckOut(connection) && ConnectionStateManager.IsCheckedOut(connection, true))
            {
                CheckIn(connection, true);
            }
        }

        /// <summary>
        /// Builds a temporary web browser connection from a web data entry and opens it. Identity,
        /// tab and colour settings, the URL, credential references and login form field IDs are
        /// carried over, and session recording is set to personal.
        /// </summary>
        private static void DoDataEntryOpen(Connection currentConnection, bool useSpecifiedOpenMode = false, OpenConnectionMode openMode = OpenConnectionMode.Default)
        {
            if (!ConnectionStatusUIManager.ProcessStatus(currentConnection, true))
            {
                return;
            }

            Connection connectionToOpen = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.WebBrowser);
            connectionToOpen.ID = currentConnection.ID;
            connectionToOpen.ConnectionType = ConnectionType.WebBrowser;
            connectionToOpen.Name = currentConnection.Name;
            connectionToOpen.IsPrivate = currentConnection.IsPrivate;
            connectionToOpen.GroupMain = currentConnection.GroupMain;
            connectionToOpen.TabTitle = currentConnection.TabTitle;
            connectionToOpen.TabGroupMode = currentConnection.TabGroupMode;
            connectionToOpen.GroupTab = currentConnection.GroupTab;
            connectionToOpen.ColorMode = currentConnection.ColorMode;
            connectionToOpen.Color = currentConnection.Color;
            connectionToOpen.UserNameFormat = currentConnection.UserNameFormat;

            string url = currentConnection.DataEntry.Url;

            if (url != null)
            {
                if (url.Contains(VariableManager.HostVariable))
                {
                    url = currentConnection.DataEntry.Url.Replace(VariableManager.HostVariable, currentConnection.DataEntry.Host);
                }

                if (url.Contains(VariableManager.HostParentVariable))
                {
                    url = currentConnection.DataEntry.Url.Replace(VariableManager.HostParentVariable, currentConnection.Parent?.Host);
                }

                if (url.Contains(VariableManager.HostWithoutDomainVariable))
                {
                    url = currentConnection.DataEntry.Url.Replace(VariableManager.HostWithoutDomainVariable, VariableManager.GetHostWithoutDomain(currentConnection.DataEntry.Host));
                }
            }

            connectionToOpen.WebBrowserUrl = url;

            connectionToOpen.ConnectionSubType = currentConnection.DataEntry.BrowserApplication.ToString();
            // A Default BrowserApplication falls back to WebBrowserApplication; ConnectionSubType
            // stores the original value, Default included.
            WebBrowserApplication browserApplication = currentConnection.DataEntry.BrowserApplication != WebBrowserApplication.Default
                ? currentConnection.DataEntry.BrowserApplication
                : currentConnection.DataEntry.WebBrowserApplication;

            connectionToOpen.WebBrowserApplication = browserApplication;

            connectionToOpen.CredentialConnectionID = currentConnection.DataEntry.CredentialConnectionID;
            connectionToOpen.PersonalConnectionID = currentConnection.DataEntry.PersonalConnectionID;
            connectionToOpen.CredentialConnectionGroup = currentConnection.DataEntry.CredentialConnectionGroup;
            connectionToOpen.CredentialDynamicDescription = currentConnection.DataEntry.CredentialDynamicDescription;
            connectionToOpen.CredentialDynamicValue = currentConnection.DataEntry.CredentialDynamicValue;
            connectionToOpen.CredentialPrivateVaultSearchString = currentConnection.DataEntry.PrivateVaultSearchString;
            
            connectionToOpen.Web.UserName = currentConnection.DataEntry.WebUserName;
            connectionToOpen.Web.Domain = currentConnection.DataEntry.WebDomain;
            connectionToOpen.Web.Password = currentConnection.DataEntry.WebPassword;
            connectionToOpen.Web.ClearCache = currentConnection.DataEntry.WebClearCache;
            connectionToOpen.Web.PrivateSession = currentConnection.DataEntry.PrivateSession;
            connectionToOpen.Web.UserNameControlId = currentConnection.DataEntry.WebUsernameHtmlElementName;
            connectionToOpen.Web.DomainControlId = currentConnection.DataEntry.WebDomainHtmlElementName;
            connectionToOpen.Web.PasswordControlId = currentConnection.DataEntry.WebPasswordHtmlElementName;
            connectionToOpen.Web.OTPControlId = currentConnection.DataEntry.WebOTPHtmlElementName;
            connectionToOpen.Web.SubmitControlId = currentConnection.DataEntry.WebSubmitHtmlElementName;
            connectionToOpen.Web.AutoFillLogin = true;
            connectionToOpen.Web.CustomAutoFillHtmlItems = currentConnection.DataEntry.CustomAutoFillHtmlItems;
            connectionToOpen.Web.OTPKey = currentConnection.DataEntry.WebOTPKey;
            connectionToOpen.Web.OTPTimeStep = currentConnection.DataEntry.WebOTPTimeStep;
            connectionToOpen.Web.OTPHashAlgorithm = currentConnection.DataEntry.WebOTPHashAlgorithm;
            connectionToOpen.Web.OTPCodeSize = currentConnection.DataEntry.WebOTPCodeSize;
            connectionToOpen.Web.OTPCredentialId = currentConnection.DataEntry.WebOTPCredentialId;
            connectionToOpen.Web.OTPPrivateVaultSearchString = currentConnection.DataEntry.WebOTPPrivateVaultSearchString;

            // Without a user name field ID, placeholder IDs are used for the user name, and for
            // password and submit only where those are also empty. A password or submit ID set
            // without a user name ID is kept as is.
            if (string.IsNullOrEmpty(connectionToOpen.Web.UserNameControlId))
            {
                connectionToOpen.Web.UserNameControlId = "[USERNAME]";

                if (string.IsNullOrEmpty(connectionToOpen.Web.PasswordControlId))
                {
                    connectionToOpen.Web.PasswordControlId = "[PASSWORD]";
                }

                if (string.IsNullOrEmpty(connectionToOpen.Web.SubmitControlId))
                {
                    connectionToOpen.Web.SubmitControlId = "[SUBMIT]";
                }
            }

            connectionToOpen.Web.EnableWebBrowserExtension = currentConnection.DataEntry.WebEnableWebBrowserExtension;
            connectionToOpen.Web.UseRegularExpression = currentConnection.DataEntry.WebUrlUseRegularExpression;
            connectionToOpen.Web.BrowserExtensionLinkerCompareType = currentConnection.DataEntry.BrowserExtensionLinkerCompareTypeWeb;

            connectionToOpen.OTP = currentConnection.OTP;

            // The caller's mode wins when useSpecifiedOpenMode is true. Otherwise Normal maps to
            // WebBrowserOpen, DistinctInstance to WebBrowserQuickOpen, SingleInstance to
            // WebBrowserSingleInstance, and anything else to Default.
            OpenConnectionMode mode = useSpecifiedOpenMode ? openMode : currentConnection.DisplayMode == ConnectionDisplayMode.Normal ? OpenConnectionMode.WebBrowserOpen : currentConnection.DisplayMode == ConnectionDisplayMode.DistinctInstance ? OpenConnectionMode.WebBrowserQuickOpen : currentConnection.DisplayMode == ConnectionDisplayMode.SingleInstance ? OpenConnectionMode.WebBrowserSingleInstance : OpenConnectionMode.Default;

            connectionToOpen.Events = currentConnection.Events.Clone();
            connectionToOpen.MetaInformation = currentConnection.MetaInformation;
            connectionToOpen.Recording.Mode = SessionRecordingMode.Personal;

            ConnectionManager.OpenConnection(connectionToOpen, mode);
            // The original data entry, not the temporary connection, goes to the recent list.
            MRUConnectionManager.Add(currentConnection);
        }

        /// <summary>
        /// Adds the entry to the recent list; only entries set to open embedded also get a
        /// read-only editor in an embedded view and a logged view with the given prompt.
        /// </summary>
        private static void DoEntryView(Connection currentConnection, OpenSessionComment prompt)
        {
            MRUConnectionManager.Add(currentConnection);
            
            if (currentConnection.OpenEmbedded)
            {
                BaseConnectionSettingsWindow window = ConnectionEditorManager.GetEditor(currentConnection, ConnectionEditMode.View, false, false, false);

                LogManager.LogConnectionViewed(currentConnection, BusinessResources.ConnectionLogMessage_ConnectionViewed, prompt, ConnectionLogMessage.ConnectionViewed);

                EmbeddedViewManager.OpenEmbeddedForm(currentConnection, window);
            }
        }

        /// <summary>
        /// Final open step shared by the public open methods.
        /// </summary>
        private static ConnectionResult DoOpenConnection(Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source)
        {
            if (currentConnections.IsNullOrEmpty())
            {
                return null;
            }

            // Online with two-factor support, the entries are cloned and the whole view refreshed
            // before opening; a data source that is not ready afterwards aborts the open. The
            // clones replace the array elements in place.
            if (!OfflineManager.IsOffline && DataSourceService.DataSource.Security.IsTwoFactorSupported)
            {
                for (int i = 0; i < currentConnections.Length; i++)
                {
                    currentConnections[i] = currentConnections[i].Clone(true);
                }

                RefreshConnections();

                if (!DataSourceService.IsReadyOrOffline)
                {
                    return null;
                }
            }

            // One unsupported type in the selection cancels the whole open.
            bool connectionNotSupported = false;

            foreach (Connection currentConnection in currentConnections)
            {
                if (!ConnectionTypeService.IsSupported(currentConnection))
                {
                    connectionNotSupported = true;
                    break;
                }
            }

            if (connectionNotSupported)
            {
                return null;
            }

            // Multiple instances are allowed when the global option is on and the first entry
            // defers to it, or the first entry explicitly allows them. Otherwise, when the entries
            // can be focused, the session is reconnected on double-click reconnect, or the filter
            // is cleared and the tab focused per options, and nothing new opens.
            if (!((OptionManager.Options.AllowMultipleConnectionPerSession && currentConnections[0].MetaInformation.AllowMultipleConnections == DefaultBoolean.Default) || currentConnections[0].MetaInformation.AllowMultipleConnections == DefaultBoolean.True) && ConnectionManager.CanFocusConnection(currentConnections, false))
            {
                if (OptionManager.Options.ReconnectOnDoubleClick && ConnectionManager.CanCloseConnection(currentConnections[0]))
                {
                    Reconnect(currentConnections[0]);
                    return null;
                }

                if (OptionManager.Options.ClearFilterOnOpenConnection)
                {
                    UIManager.FrmMain.Filter = string.Empty;
                    UIManager.FrmMain.ApplyFilter();
                }

                if (OptionManager.Options.AutoFocusTabOnItemSelect)
                {
                    ConnectionManager.FocusConnection(currentConnections[0]);
                }

                return null;
            }

            OpenConnectionParameter parameter = new OpenConnectionParameter(openConnectionMode);
            // The application window is brought forward only when a single entry opens.
            parameter.FocusApplication = currentConnections.Length == 1;


            return ConnectionManager.OpenConnections(currentConnections, parameter);
        }

        private static void CheckCollapseOnOpen(Connection currentConnection)
        {
        }

        private static void CheckMinimizeOnOpen(Connection currentConnection, OpenConnectionMode mode)
        {
        }

        /// <summary>
        /// Returns the array unchanged unless opened-entry checking is on and the mode is not
        /// NewInstance; then entries already open are removed.
        /// </summary>
        private static Connection[] CheckOpenedConnections(bool checkOpenedConnection, OpenConnectionMode openConnectionMode, Connection[] currentConnections)
        {
            if (!checkOpenedConnection)
            {
                return currentConnections;
            }

            if (openConnectionMode == OpenConnectionMode.NewInstance)
            {
                return currentConnections;
            }
            
            return currentConnections.Where(connection => !OpenedConnectionManager.IsOpened(connection, false)).ToArray();
        }

        /// <summary>
        /// Tries up to 20 times to delete the file, sleeping 100 ms before each try, giving a
        /// locked file about two seconds to be released. Only IOException counts as locked; other
        /// exceptions propagate. File.Delete does not throw for a missing file, so that counts as
        /// deleted.
        /// </summary>
        private static bool DeleteOnlineDriveFile(string path)
        {
            string filepath = path;
            int attempts = 20;
            bool fileHasBeenDeleted = false;

            while (attempts > 0)
            {
                try
                {
                    UIManager.Sleep(100);
                    File.Delete(filepath);
                    LogManager.LogInfo("Offline file - file has been deleted");
                    attempts = 0;
                    fileHasBeenDeleted = true;
                }
                catch (IOException)
                {
                    LogManager.LogInfo("Offline file - file is locked");
                    attempts--;
                }
            }

            return fileHasBeenDeleted;
        }

        /// <summary>
        /// Refreshes the selected entry from the data source when the option or policy asks for it.
        /// The view refreshes only when something actually changed.
        /// </summary>
        private static Connection DoRefreshBeforeEdit(IConnectionSource source)
        {
            if (!OptionManager.Options.RefreshBeforeEdit && !PolicyManager.Policy.ForceRefreshBeforeEditEntry)
            {
                return null;
            }

            if (source.CurrentConnection == null)
            {
                return null;
            }

            if (source.CurrentConnection.IsPrivate)
            {
                return null;
            }

            RefreshConnectionResult refreshed = ConnectionManager.RefreshConnections(source.CurrentConnection);

            Connection connectionSel = refreshed.Connection;
            if (refreshed.HasRefreshed)
            {
                source.RefreshView(false);
            }

            return connectionSel;
        }

        /// <summary>
        /// True only when the option is on and the entry is a remote desktop session with a gateway
        /// host; Reconnect then closes and reopens instead of reconnecting in place.
        /// </summary>
        private static bool ForceFullReconnect(Connection connection)
        {
            if (!OptionManager.Options.ForceFullReconnectWithRDPGateway)
            {
                return false;
            }
            if (connection == null || connection.ConnectionType != ConnectionType.RemoteDesktop)
            {
                return false;
            }

            return !string.IsNullOrEmpty(connection.RDP.GatewayHostname);
        }

        /// <summary>
        /// Performs the close: optionally asks about open or checked-out sessions, then saves tree
        /// state, layout, open sessions and options, closes embedded views, terminates open
        /// sessions, and with exit true shuts the application down.
        /// </summary>
        private static bool ForceClose(bool exit = true, bool saveOpenedConnections = true)
        {
            bool openedSessions = OptionManager.Options.CheckOpenedConnectionOnClose && OpenedConnectionManager.HasOpenedConnectionOnClose();

            bool checkedOutSessions = OptionManager.Options.CheckCheckedOutConnectionOnClose && ConnectionStateManager.HasCheckedOutEntriesByUser(SecurityManager.UserInfoID);

            if (openedSessions || checkedOutSessions)
            {
                // The reason text lists one or both causes, separated by a newline.
                string the_reason = string.Empty;

                if (openedSessions)
                {
                    the_reason = UIResources.lblSessionsAreOpened;
                }

                if (checkedOutSessions)
                {
                    if (!string.IsNullOrEmpty(the_reason))
                    {
                        the_reason += "\n";
                    }

                    the_reason += UIResources.lblSessionsAreCheckedOut;
                }

                DialogResult response = UIManager.ShowYesNoCancelMessage(null, UIResources.lblDoYouReallyWantToCloseTheApplication, UIResources.butYes, UIResources.butNo, UIResources.butCloseAndDontAskAgain, the_reason);

                // The third button (close and don't ask again) comes back as Cancel: it turns both
                // close checks off and saves that before continuing to close. No aborts; Yes
                // continues.
                if (response != DialogResult.Cancel)
                {
                    if (response == DialogResult.No)
                    {
                        return false;
                    }
                }
                else
                {
                    OptionManager.Options.CheckOpenedConnectionOnClose = false;
                    OptionManager.Options.CheckCheckedOutConnectionOnClose = false;
                    OptionManager.SaveOptions(false);
                }
            }

            UIManager.FrmMain.SaveTreeState();
            UIManager.FrmMain.SaveLayout();

            if (saveOpenedConnections)
            {
                PlayListManager.SaveOpenedConnections();
            }

            // With reopen-last set, the active data source is marked default before the options
            // are saved.
            if (OptionManager.Options.ReOpenLastDatasource)
            {
                SetDefaultDatasource();
            }

            OptionManager.SaveOptions(false);

            EmbeddedViewManager.CloseAllEmbeddedView();

            OpenedConnectionManager.Terminate();

            if (exit)
            {
                ApplicationManager.IsClosing = true;
                Services.Application.Shutdown();
            }

            return true;
        }

        /// <summary>
        /// Builds the contents sentence for the delete prompt. Sub-connections are counted as
        /// distinct IDs, so a selected child also reached through its selected parent counts once.
        /// Folder and entry counts appear only when includeConnections is true.
        /// </summary>
        private static string GetConnectionsContain(bool includeConnections, Connection[] connectionsToDelete)
        {
            int subconnCount = 0;
            int todoOpenCount = 0;
            int attachmentCount = 0;
            int attachmentPrivateCount = 0;

            HashSet<Guid> allSubSet = new HashSet<Guid>();

            foreach (Connection connection in connectionsToDelete)
            {
                if (connection.IsChild)
                {
                    allSubSet.Add(connection.ID);
                }
                else
                {
                    foreach (Connection child in connection.Children)
                    {
                        allSubSet.Add(child.ID);
                    }
                }

                todoOpenCount += connection.Stats.TodoOpenCount;
                attachmentCount += connection.Stats.AttachmentCount;
                attachmentPrivateCount += connection.Stats.AttachmentPrivateCount;
            }

            subconnCount = allSubSet.Count;

            List<string> words = new List<string>();

            if (includeConnections)
            {
                // Entries exclude folders and children, so a child is counted only among
                // sub-connections.
                int connectionCount = connectionsToDelete.Count(c => c.ConnectionType != ConnectionType.Group && !c.IsChild);
                int groupCount = connectionsToDelete.Count(c => c.ConnectionType == ConnectionType.Group);

                // Each count adds a singular word for 1, a formatted plural for more, and nothing
                // for 0.
                if (groupCount == 1)
                {
                    words.Add(UIResources.lblOneFolder);
                }

                if (groupCount > 1)
                {
                    words.Add(string.Format(MsgResources.PamXFolders, groupCount));
                }

                if (connectionCount == 1)
                {
                    words.Add(UIResources.lblOneConnection);
                }


                if (connectionCount > 1)
                {
                    words.Add(string.Format(MsgResources.XConnections, connectionCount));
                }
            }

            if (subconnCount == 1)
            {
                words.Add(UIResources.lblOneSubConnection);
            }

            if (subconnCount > 1)
            {
                words.Add(string.Format(MsgResources.XSubConnections, subconnCount));
            }

            if (todoOpenCount == 1)
            {
                words.Add(UIResources.lblOneOpenedTodo);
            }

            if (todoOpenCount > 1)
            {
                words.Add(string.Format(MsgResources.XOpenedTodos, todoOpenCount));
            }

            if (attachmentCount == 1)
            {
                words.Add(UIResources.lblOneAttachment);
            }

            if (attachmentCount > 1)
            {
                words.Add(string.Format(MsgResources.XAttachments, attachmentCount));
            }

            if (attachmentPrivateCount == 1)
            {
                words.Add(UIResources.lblOnePrivateAttachment);
            }

            if (attachmentPrivateCount > 1)
            {
                words.Add(string.Format(MsgResources.XPrivateAttachments, attachmentPrivateCount));
            }

            // Joining: one word ends with a period, two are joined by the localized and, three or
            // more use commas with and before the last. Example: 2 folders, 3 entries, 1
            // attachment gives 2 folders, 3 entries and 1 attachment.
            if (words.Count == 0)
            {
                return string.Empty;
            }

            if (words.Count == 1)
            {
                return words[0] + ".";
            }

            if (words.Count == 2)
            {
                return words[0] + MsgResources.AndWithSpaces + words[1] + ".";
            }

            string message = words[0];
            for (int i = 1; i < words.Count - 1; i++)
            {
                message += ", " + words[i];
            }

            message += MsgResources.AndWithSpaces + words[words.Count - 1] + ".";
            return message;
        }

        /// <summary>
        /// Three message shapes: a folder selection with folder and entry counts, a single entry
        /// named by its expanded name, or a multi-selection. The contents sentence follows a blank
        /// line when it is not empty.
        /// </summary>
        private static string GetExtendedConfirmationMessage(IConnectionSource source, Connection[] connectionsToDelete)
        {
            string message;
            string childrenContains;

            if (source.IsGroupSelected)
            {
                message = string.Format(MsgResources.DoYouReallyWantToDeleteTheGroupX, source.CurrentGroup);

                childrenContains = GetConnectionsContain(true, connectionsToDelete);

                if (!string.IsNullOrEmpty(childrenContains))
                {
                    message += Environment.NewLine + Environment.NewLine + MsgResources.ThisGroupContains + childrenContains;
                }

                return message;
            }

            if (connectionsToDelete.Length == 1)
            {
                message = string.Format(MsgResources.DoYouReallyWantToDeleteX, source.CurrentConnection.NameExpanded);

                childrenContains = GetConnectionsContain(false, connectionsToDelete);

                if (!string.IsNullOrEmpty(childrenContains))
                {
                    message += Environment.NewLine + Environment.NewLine + MsgResources.ThisSessionContains + childrenContains;
                }

                return message;
            }

            message = MsgResources.DoYouReallyWantToDeleteAll_TheSelectedSessionsAndGroups;

            childrenContains = GetConnectionsContain(false, connectionsToDelete);

            if (!string.IsNullOrEmpty(childrenContains))
            {
                message += Environment.NewLine + Environment.NewLine + MsgResources.YourSelectionContains + childrenContains;
            }

            return message;
        }

        /// <summary>
        /// Marks stored entries whose ID matches the active data source as default, clears the flag
        /// on the rest and saves; with no active data source nothing changes.
        /// </summary>
        private static void SetDefaultDatasource()
        {
            if (ConnectionManager.DataSource == null)
            {
                return;
            }

            foreach (BaseConnectionDataSource item in OptionManager.OptionSensitive.DataSourceList)
            {
                item.IsDefault = item.ID == ConnectionManager.DataSource.ID;
            }

            OptionManager.SaveOptionsSensitive();
        }

        /// <summary>
        /// Maps the requested page to the right it needs and returns without opening when the user
        /// lacks it. Pages offered as a web UI open there; otherwise the management window runs if
        /// it initializes. Repositories and connections are refreshed afterwards with caches and
        /// user info reset.
        /// </summary>
        private static void ShowSecurityManagement(SecurityManagementOpenMode mode, SecurityManagementOpenMode[] availableModes = null, string licenseID = null)
        {
            if (!SecurityManager.HasSecurityManagement())
            {
                return;
            }

            // A mode not listed in the switch keeps the User right.
            SecurityRoleDataSourceRight right = SecurityRoleDataSourceRight.User;
            switch (mode)
            {
                case SecurityManagementOpenMode.Users:
                    right = SecurityRoleDataSourceRight.User;
                    break;

                case SecurityManagementOpenMode.Groups:
                    right = SecurityRoleDataSourceRight.SecurityGroup;
                    break;

                case SecurityManagementOpenMode.Roles:
                    right = SecurityRoleDataSourceRight.SecurityRole;
                    break;

                case SecurityManagementOpenMode.UserGroups:
                    right = SecurityRoleDataSourceRight.UserGroup;
                    break;

                case SecurityManagementOpenMode.Licenses:
                    right = SecurityRoleDataSourceRight.License;
                    break;
            }

            if (!SecurityRoleManager.HasAccess(right))
            {
                return;
            }

            if (ConnectionManager.DataSource.Security.IsWebUISupported(mode))
            {
                ConnectionManager.DataSource.Security.OpenWebUI(mode);
            }
            else
            {
                UserAndSecurityManagementWindow window = new UserAndSecurityManagementWindow(mode);

                if (window.Initialize(SecurityManager.DefaultManager, availableModes))
                {
                    window.Run();
                    window.Destroy();
                }
            }

            RepositoryManager.Refresh(true);

            UIManager.FrmMain?.RefreshRepositories();
            RefreshConnections(true, true);
        }

        /// <summary>
        /// Shows the generic unable-to-execute error and returns null, so callers can return it
        /// directly; a null argument returns null without a message.
        /// </summary>
        private static ConnectionResult ShowUnableToExecute(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }

            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);

            return null;
        }

        /// <summary>
        /// Array form with the same behavior: one error message for the whole selection, and null
        /// returned in every case.
        /// </summary>
        private static ConnectionResult ShowUnableToExecute(Connection[] currentConnections)
        {
            if (currentConnections == null)
            {
                return null;
            }

            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);

            return null;
        }
    }
}

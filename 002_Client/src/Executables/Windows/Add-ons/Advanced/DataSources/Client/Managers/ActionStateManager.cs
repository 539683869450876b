/*
 * Builds one cached ActionState for each UI action, such as opening, copying, exporting or editing
 * entries, switching views and opening account windows. Each state holds up to three delegates:
 * Visible and Enabled take the calling source plus a ConnectionControlStates selection snapshot,
 * and Command takes the source alone. The predicates combine the snapshot's selection flags with
 * global status read from managers such as ConnectionManager, OfflineManager, RegistrationManager
 * and SecurityManager. Many of them share the private helpers at the bottom, for example
 * AllowEnabled and IsActionAllowedByCheckOut. A state comes into being only when its property is
 * first read, and its delegates read current global state each time they run, not the state at
 * creation.
 */
#region Using Directives

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Windows.Forms;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

#endregion

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static holder: every property follows the same lazy pattern, so adding an action means
    /// adding a backing field plus a property that fills in Visible, Enabled and Command on first
    /// access.
    /// </summary>
    public static class ActionStateManager
    {
        /// <summary>
        /// Backing fields, one per action; each stays null until its property is read, then holds
        /// the single shared instance that every caller receives.
        /// </summary>
        private static Client.Views.Controls.ActionState goOfflineState;
        private static Client.Views.Controls.ActionState goOnlineState;
        private static Client.Views.Controls.ActionState aboutState;
        private static Client.Views.Controls.ActionState addConnectionState;
        private static Client.Views.Controls.ActionState addEntryState;
        private static Client.Views.Controls.ActionState addGroupState;
        private static Client.Views.Controls.ActionState addCredentialState;
        private static Client.Views.Controls.ActionState addDataEntryState;
        private static Client.Views.Controls.ActionState addDocumentEntryState;
        private static Client.Views.Controls.ActionState allConnectionState;
        private static Client.Views.Controls.ActionState checkVersionState;
        private static Client.Views.Controls.ActionState clipboardDomainState;
        private static Client.Views.Controls.ActionState clipboardHostState;
        private static Client.Views.Controls.ActionState clipboardPasswordState;
        private static Client.Views.Controls.ActionState clipboardUrlState;
        private static Client.Views.Controls.ActionState clipboardUserNameState;
        private static Client.Views.Controls.ActionState clipboardUserNameAndPasswordState;
        private static Client.Views.Controls.ActionState cloneConnectionState;
        private static Client.Views.Controls.ActionState collapseAllState;
        private static Client.Views.Controls.ActionState databaseSettingsState;
        private static Client.Views.Controls.ActionState dataEntryOpenUrlState;
        private static Client.Views.Controls.ActionState deleteConnectionState;        
        private static Client.Views.Controls.ActionState emailSupportState;
        private static Client.Views.Controls.ActionState expandAllState;
        private static Client.Views.Controls.ActionState forumState;
        private static Client.Views.Controls.ActionState helpOnlineState;
        private static Client.Views.Controls.ActionState homePageState;
        private static Client.Views.Controls.ActionState lockApplicationState;
        private static Client.Views.Controls.ActionState navigateToConnection;
        private static Client.Views.Controls.ActionState openSessionState;
        private static Client.Views.Controls.ActionState openedConnectionState;
        private static Client.Views.Controls.ActionState favoriteConnectionState;        
        private static Client.Views.Controls.ActionState closeSessionState;
        private static Client.Views.Controls.ActionState openFullscreenState;
        private static Client.Views.Controls.ActionState openEmbeddedState;
        private static Client.Views.Controls.ActionState openExternalState;
        private static Client.Views.Controls.ActionState openFromCredentialEntry;
        private static Client.Views.Controls.ActionState passwordGeneratorState;
        private static Client.Views.Controls.ActionState personalConnectionState;        
        private static Client.Views.Controls.ActionState propertiesState;
        private static Client.Views.Controls.ActionState editConnectionState;
        private static Client.Views.Controls.ActionState registerVersionState;        
        private static Client.Views.Controls.ActionState renameConnectionState;
        private static Client.Views.Controls.ActionState resetLayoutState;
        private static Client.Views.Controls.ActionState showQuickConnectState;
        private static Client.Views.Controls.ActionState importState;
        private static Client.Views.Controls.ActionState importConnectionState;
        private static Client.Views.Controls.ActionState importRDPState;
        private static Client.Views.Controls.ActionState exportState;
        private static Client.Views.Controls.ActionState exportSelectionState;
        private static Client.Views.Controls.ActionState exportRDPState;
        private static Client.Views.Controls.ActionState exportSelectionXmlState;
        private static Client.Views.Controls.ActionState exportAllConnectionsState;
        private static Client.Views.Controls.ActionState exportAllConnectionsXmlState;
        private static Client.Views.Controls.ActionState refreshState;       
        private static Client.Views.Controls.ActionState dataSourcesState;                
        private static Client.Views.Controls.ActionState optionsState;
        private static Client.Views.Controls.ActionState myAccountInfoState;
        private static Client.Views.Controls.ActionState myPersonalCredentialsState;
        private static Client.Views.Controls.ActionState azureKeyVaultMyAccountSettingsState;
        private static Client.Views.Controls.ActionState bitwardenMyAccountSettingsState;
        private static Client.Views.Controls.ActionState solroTiarkMyAccountSettingsState;
        private static Client.Views.Controls.ActionState solroTiarkAimMyAccountSettingsState;
        private static Client.Views.Controls.ActionState dashlaneMyAccountSettingsState;
        private static Client.Views.Controls.ActionState solrotiaMyAccountSettingsState;
        private static Client.Views.Controls.ActionState googleDriveMyAccountSettingsState;
        private static Client.Views.Controls.ActionState kasperskyMyAccountSettingsState;
        private static Client.Views.Controls.ActionState keeperMyAccountSettingsState;
        private static Client.Views.Controls.ActionState onePasswordMyAccountSettingsState;
        private static Client.Views.Controls.ActionState passwordStateMyAccountSettingsState;
        private static Client.Views.Controls.ActionState pleasantPasswordMyAccountSettingsState;
        private static Client.Views.Controls.ActionState pmProMyAccountSettingsState;
        private static Client.Views.Controls.ActionState secretServerMyAccountSettingsState;        
        private static Client.Views.Controls.ActionState teamPassMyAccountSettingsState;        
        private static Client.Views.Controls.ActionState daldevelPasswordHubState;
        private static Client.Views.Controls.ActionState exitState;
        private static Client.Views.Controls.ActionState viewLogState;
        private static Client.Views.Controls.ActionState updateDocumentState;
        private static Client.Views.Controls.ActionState saveDocumentAsState;
        private static Client.Views.Controls.ActionState viewPasswordState;
        private static Client.Views.Controls.ActionState editRootState;
        private static Client.Views.Controls.ActionState databasePermissionsState;
        private static Client.Views.Controls.ActionState securityGroupsState;
        private static Client.Views.Controls.ActionState addToLocalFavoritesState;
        private static Client.Views.Controls.ActionState removeFromLocalFavoritesState;
        private static Client.Views.Controls.ActionState reportsState;
        private static Client.Views.Controls.ActionState backupState;
        private static Client.Views.Controls.ActionState backupLoginState;
        private static Client.Views.Controls.ActionState backupLogoutState;
        private static Client.Views.Controls.ActionState backupViewSubscriptionState;
        private static Client.Views.Controls.ActionState backupExecuteState;
        private static Client.Views.Controls.ActionState backupViewHistoryState;
        private static Client.Views.Controls.ActionState backupRestoreState;
        private static Client.Views.Controls.ActionState revokeTemporaryAccess;
        private static Client.Views.Controls.ActionState viewState;                
        private static Client.Views.Controls.ActionState openFromTemplateState;        
        private static Client.Views.Controls.ActionState checkInState;
        private static Client.Views.Controls.ActionState checkOutState;
        private static Client.Views.Controls.ActionState changeMasterKeyState;
        private static Client.Views.Controls.ActionState usersState;
        private static Client.Views.Controls.ActionState userGroupsState;
        private static Client.Views.Controls.ActionState licensesState;
        private static Client.Views.Controls.ActionState viewOTPState;
        private static Client.Views.Controls.ActionState clipboardOTPState;
        private static Client.Views.Controls.ActionState viewDocumentState;
        private static Client.Views.Controls.ActionState createGroupShortcutState;
        private static Client.Views.Controls.ActionState changePasswordState;

    #region State Properties

    
        /// <summary>
        /// Visible only while the client is online, the offline mode allows Mixed, and the
        /// connection manager is ready; the command takes the current data source engine offline.
        /// </summary>
        public static Client.Views.Controls.ActionState GoOfflineState
        {
            get
            {
                if (goOfflineState == null)
                {
                    goOfflineState = new Client.Views.Controls.ActionState();
                    goOfflineState.Visible = (source, states) => OfflineManager.AllowOffline(OfflineMode.Mixed) && !OfflineManager.IsOffline && ConnectionManager.IsReady;
                    goOfflineState.Enabled = (source, states) => ConnectionManager.IsReady;
                    goOfflineState.Command = source => OfflineManager.GoOffline(ConnectionManager.DataSource.Engine, true);
                }

                return goOfflineState;
            }
        }

        /// <summary>
        /// Mirror of GoOfflineState: visible only while offline under Mixed mode, so at most one of
        /// the two is visible at a time; enabling still depends on ConnectionManager.IsReady.
        /// </summary>
        public static Client.Views.Controls.ActionState GoOnlineState
        {
            get
            {
                if (goOnlineState == null)
                {
                    goOnlineState = new Client.Views.Controls.ActionState();
                    goOnlineState.Visible = (source, states) => OfflineManager.AllowOffline(OfflineMode.Mixed) && OfflineManager.IsOffline;
                    goOnlineState.Enabled = (source, states) => ConnectionManager.IsReady;
                    goOnlineState.Command = source => OfflineManager.GoOnline();
                }

                return goOnlineState;
            }
        }

        /// <summary>
        /// No Visible or Enabled delegate is set, so only the command is defined; it shows the
        /// About window.
        /// </summary>
        public static Client.Views.Controls.ActionState AboutState
        {
            get
            {
                if (aboutState == null)
                {
                    aboutState = new Client.Views.Controls.ActionState();
                    aboutState.Command = source => UIManager.ShowAbout();
                }

                return aboutState;
            }
        }

        /// <summary>
        /// Enabled only when the app is ready or offline, the current storage can be written
        /// (online, or offline in writable mode), the selection permits adding, and the private
        /// vault credential policy permits the entry.
        /// </summary>
        public static Client.Views.Controls.ActionState AddConnectionState
        {
            get
            {
                if (addConnectionState == null)
                {
                    addConnectionState = new Client.Views.Controls.ActionState();
                    addConnectionState.Enabled = (source, states) => AllowEnabledEvenOffline && OfflineManager.IsOnlineOrWritableOffline && states.CanAdd && states.IsAllowedByPrivateVaultCredentialPolicy;
                    addConnectionState.Command = source => ActionManager.AddEntry(source, AddConnectionType.Connection);
                }

                return addConnectionState;
            }
        }

        /// <summary>
        /// Generic add: hidden for external repositories and disabled when a child item is
        /// selected; AddConnectionType.Automatic leaves the entry kind to ActionManager.AddEntry.
        /// </summary>
        public static Client.Views.Controls.ActionState AddEntryState
        {
            get
            {
                if (addEntryState == null)
                {
                    addEntryState = new Client.Views.Controls.ActionState();
                    addEntryState.Visible = (source, states) => !states.IsExternalRepository;
                    addEntryState.Enabled = (source, states) => AllowEnabledEvenOffline && OfflineManager.IsOnlineOrWritableOffline && states.CanAdd && !states.IsChildSelected;
                    addEntryState.Command = source => ActionManager.AddEntry(source, AddConnectionType.Automatic);
                }

                return addEntryState;
            }
        }

        /// <summary>
        /// Same gate as AddEntryState without the private vault credential policy check; it creates
        /// a group through the shared AddEntry path.
        /// </summary>
        public static Client.Views.Controls.ActionState AddGroupState
        {
            get
            {
                if (addGroupState == null)
                {
                    addGroupState = new Client.Views.Controls.ActionState();
                    addGroupState.Enabled = (source, states) => AllowEnabledEvenOffline && OfflineManager.IsOnlineOrWritableOffline && states.CanAdd && !states.IsChildSelected;
                    addGroupState.Command = source => ActionManager.AddEntry(source, AddConnectionType.Group);
                }

                return addGroupState;
            }
        }

        /// <summary>
        /// Shown only for one selected non-group entry whose type is Shortcut; the null-conditional
        /// keeps a missing current connection from throwing and simply hides the item.
        /// </summary>
        public static Client.Views.Controls.ActionState NavigateToConnection
        {
            get
            {
                if (navigateToConnection == null)
                {
                    navigateToConnection = new Client.Views.Controls.ActionState();
                    navigateToConnection.Visible = (source, states) => !states.IsGroupSelected && states.IsSingle && states.CurrentConnection?.ConnectionType == ConnectionType.Shortcut;
                    // Jumps to the entry the shortcut points at by its SourceID; this dereferences
                    // CurrentConnection and Shortcut directly, relying on the Visible rule having
                    // matched a shortcut.
                    navigateToConnection.Command = source => ActionManager.SelectConnection(source.CurrentConnection.Shortcut.SourceID);
                }

                return navigateToConnection;
            }
        }

        /// <summary>
        /// Always-available command; the false argument is passed through to
        /// ActionManager.CheckForUpdate unchanged.
        /// </summary>
        public static Client.Views.Controls.ActionState CheckVersionState
        {
            get
            {
                if (checkVersionState == null)
                {
                    checkVersionState = new Client.Views.Controls.ActionState();
                    checkVersionState.Command = source => ActionManager.CheckForUpdate(false);
                }

                return checkVersionState;
            }
        }

        /// <summary>
        /// Same write and readiness checks as AddConnectionState, except that the private vault
        /// credential policy is not consulted here.
        /// </summary>
        public static Client.Views.Controls.ActionState AddCredentialState
        {
            get
            {
                if (addCredentialState == null)
                {
                    addCredentialState = new Client.Views.Controls.ActionState();
                    addCredentialState.Enabled = (source, states) => AllowEnabledEvenOffline && OfflineManager.IsOnlineOrWritableOffline && states.CanAdd;
                    addCredentialState.Command = source => ActionManager.AddEntry(source, AddConnectionType.Credentials);
                }

                return addCredentialState;
            }
        }

        /// <summary>
        /// Same gate as AddConnectionState, including the private vault credential policy, with
        /// AddConnectionType.DataEntry.
        /// </summary>
        public static Client.Views.Controls.ActionState AddDataEntryState
        {
            get
            {
                if (addDataEntryState == null)
                {
                    addDataEntryState = new Client.Views.Controls.ActionState();
                    addDataEntryState.Enabled = (source, states) => AllowEnabledEvenOffline && OfflineManager.IsOnlineOrWritableOffline && states.CanAdd && states.IsAllowedByPrivateVaultCredentialPolicy;
                    addDataEntryState.Command = source => ActionManager.AddEntry(source, AddConnectionType.DataEntry);
                }

                return addDataEntryState;
            }
        }

        /// <summary>
        /// Stricter than the other add actions: it needs full readiness (IsReady, not the offline
        /// variant) and an unlocked repository as well as writable storage, add rights and the
        /// private vault policy.
        /// </summary>
        public static Client.Views.Controls.ActionState AddDocumentEntryState
        {
            get
            {
                if (addDocumentEntryState == null)
                {
                    addDocumentEntryState = new Client.Views.Controls.ActionState();
                    addDocumentEntryState.Enabled = (source, states) => IsReady && IsNotLimitedMode && !RepositoryManager.IsLocked && OfflineManager.IsOnlineOrWritableOffline && states.CanAdd && states.IsAllowedByPrivateVaultCredentialPolicy;
                    // Visible if at least one document descriptor is not excluded; for example, if
                    // every registered document type is excluded, Any returns false and the item
                    // is hidden.
                    addDocumentEntryState.Visible = (source, states) => DocumentTypeManager.Descriptors.Any(d => !ConnectionManager.IsExcludedType(d));
                    addDocumentEntryState.Command = source => ActionManager.AddEntry(source, AddConnectionType.Document);
                }

                return addDocumentEntryState;
            }
        }

        /// <summary>
        /// Switches the main view to show all entries by assigning UIManager.ViewMode.
        /// </summary>
        public static Client.Views.Controls.ActionState AllConnectionState
        {
            get
            {
                if (allConnectionState == null)
                {
                    allConnectionState = new Client.Views.Controls.ActionState();
                    allConnectionState.Command = source => UIManager.ViewMode  = ViewMode.All;
                }

                return allConnectionState;
            }
        }

        /// <summary>
        /// Copy-domain action: hidden for contacts, session script tools, entries blocked by
        /// check-out, OTP credential entries and entries linked to one fixed credential ID.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardDomainState
        {
            get
            {
                if (clipboardDomainState == null)
                {
                    clipboardDomainState = new Client.Views.Controls.ActionState();
                    clipboardDomainState.Visible = (source, states) =>
                    {
                        // Compares the entry's linked credential ID with a fixed ID; a match hides
                        // the domain copy item.
                        bool showCheckRDPcredential = states.CurrentConnection != null && states.CurrentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                        // Every condition must hold; the ConnectionWithGroup null check comes
                        // first so the later calls receive a non-null entry.
                        return states.ConnectionWithGroup != null && !states.IsContact && !states.IsSessionScriptTools && IsActionAllowedByCheckOut(states) && ActionManager.CanCopyDomain(states.ConnectionWithGroup) && states.CanCopyDomain && IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked && !showCheckRDPcredential && !IsOTPCredentialConnection(states);
                    };
                    clipboardDomainState.Enabled = (source, states) => states.CurrentConnectionSupported;
                    clipboardDomainState.Command = source => ActionManager.CopyDomain(source.CurrentConnection);
                }

                return clipboardDomainState;
            }
        }

        /// <summary>
        /// Copy-host action: a long conjunction that hides it for data entries, documents,
        /// contacts, playlists, root, session script tools and entries with an empty Host.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardHostState
        {
            get
            {
                if (clipboardHostState == null)
                {
                    clipboardHostState = new Client.Views.Controls.ActionState();
                    // HasConnection is checked before Connection.Host is read, and
                    // CurrentConnections must be non-empty before CanCopyHostName inspects them,
                    // so && short-circuiting guards each dereference.
                    clipboardHostState.Visible = (source, states) => !states.IsDataEntry && !states.IsRootSelected && !states.IsDocument && !states.IsContact && !states.IsSessionScriptTools && states.HasConnection && !string.IsNullOrEmpty(states.Connection.Host) && !states.IsPlayList && !states.CurrentConnections.IsNullOrEmpty() && ActionManager.CanCopyHostName(states.CurrentConnections) && IsActionAllowedByCheckOut(states) && IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
                    clipboardHostState.Enabled = (source, states) => states.CurrentConnectionSupported;
                    // Unlike most clipboard actions this passes all current connections, so a
                    // multi-selection copies several host names in one call.
                    clipboardHostState.Command = source => ActionManager.CopyHostName(source.CurrentConnections);
                }

                return clipboardHostState;
            }
        }

        /// <summary>
        /// Copy-password action; visibility repeats the user-name copy rules but uses
        /// CanCopyPassword, and it is hidden when the option forces user-name-only copying.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardPasswordState
        {
            get
            {
                if (clipboardPasswordState == null)
                {
                    clipboardPasswordState = new Client.Views.Controls.ActionState();
                    clipboardPasswordState.Visible = (source, states) =>
                    {
                        // Same fixed credential-ID check as the domain copy item; a matching entry
                        // hides the password copy.
                        bool showCheckRDPcredential = states.CurrentConnection != null && states.CurrentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                        return OptionManager.Options.CredentialCopyOption != CredentialCopyOptionMode.ForceUserName && states.ConnectionWithGroup != null && !states.IsSessionScriptTools && states.IsSingle && !states.IsGroupSelected && !states.IsContact && !states.IsDocument && !states.IsPlayList && IsActionAllowedByCheckOut(states) && states.CanCopyPassword && !showCheckRDPcredential && !IsOTPCredentialConnection(states);
                    };
                    // Enabling requires a supported current connection, readiness or offline mode,
                    // no limited mode and an unlocked repository.
                    clipboardPasswordState.Enabled = (source, states) => states.CurrentConnectionSupported && IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
                    clipboardPasswordState.Command = source =>
                    {
                        var connection = source.CurrentConnection;
                        
                        // For this one resolver type the copy runs on a thread pool task and its
                        // exceptions are caught and logged at debug level; every other entry,
                        // including a null connection, takes the synchronous branch, where
                        // exceptions reach the caller.
                        if(connection?.Credentials.CredentialType == CredentialResolverConnectionType.PleasantPassword)
                        {
                            Task.Run(async () =>
                            {
                                try
                                {
                                    ActionManager.CopyPassword(connection);
                                }
                                catch (Exception e)
                                {
                                    // Errors on the background path go only to the debug log, so
                                    // the user receives no error dialog from here.
                                    LogManager.LogDebug(e);
                                }
                            });
                        }
                        else
                        {
                            ActionManager.CopyPassword(connection);
                        }
                    };
                }

                return clipboardPasswordState;
            }
        }

        /// <summary>
        /// Copy-URL action: needs one selected entry that CanCopyUrl accepts, and either an
        /// openable URL or a non-empty WebBrowserUrl on the connection.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardUrlState
        {
            get
            {
                if (clipboardUrlState == null)
                {
                    clipboardUrlState = new Client.Views.Controls.ActionState();
                    clipboardUrlState.Visible = (source, states) => states.IsSingle && ActionManager.CanCopyUrl(states.SingleConnection) && states.HasConnection && (states.CanOpenUrl || !string.IsNullOrEmpty(states.Connection.WebBrowserUrl)) && IsActionAllowedByCheckOut(states);
                    clipboardUrlState.Enabled = (source, states) => states.CurrentConnectionSupported;
                    clipboardUrlState.Command = source =>ActionManager.CopyUrl(source.CurrentConnection);
                }

                return clipboardUrlState;
            }
        }

        /// <summary>
        /// Copy-user-name action, with the same visibility rules as ClipboardPasswordState except
        /// for the CanCopyUserName flag.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardUserNameState
        {
            get
            {
                if (clipboardUserNameState == null)
                {
                    clipboardUserNameState = new Client.Views.Controls.ActionState();
                    clipboardUserNameState.Visible = (source, states) => 
                    {
                        // The fixed credential-ID match hides this item as it does the other copy
                        // items.
                        bool showCheckRDPcredential = states.CurrentConnection != null && states.CurrentConnection.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                        return OptionManager.Options.CredentialCopyOption != CredentialCopyOptionMode.ForceUserName && states.ConnectionWithGroup != null && !states.IsSessionScriptTools && states.IsSingle && !states.IsGroupSelected && !states.IsContact && !states.IsDocument && !states.IsPlayList && IsActionAllowedByCheckOut(states) && states.CanCopyUserName && !showCheckRDPcredential && !IsOTPCredentialConnection(states);

                    };
                    clipboardUserNameState.Enabled = (source, states) => states.CurrentConnectionSupported && IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
                    clipboardUserNameState.Command = source =>
                    {
                        var connection = source.CurrentConnection;
                        
                        // The same split as the password copy: background task with debug logging
                        // for that resolver type, direct call otherwise.
                        if(connection?.Credentials.CredentialType == CredentialResolverConnectionType.PleasantPassword)
                        {
                            Task.Run(async () =>
                            {
                                try
                                {
                                    ActionManager.CopyUserName(connection);
                                }
                                catch (Exception e)
                                {
                                    LogManager.LogDebug(e);
                                }
                            });
                        }
                        else
                        {
                            ActionManager.CopyUserName(connection);
                        }
                    };
                }

                return clipboardUserNameState;
            }
        }

        /// <summary>
        /// Combined user-name-and-password copy; its Visible delegate returns false for every
        /// input.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardUserNameAndPasswordState
        {
            get
            {
                if (clipboardUserNameAndPasswordState == null)
                {
                    clipboardUserNameAndPasswordState = new Client.Views.Controls.ActionState();
                    clipboardUserNameAndPasswordState.Visible = (source, states) =>
                    {
                        return false;
                    };
                    clipboardUserNameAndPasswordState.Enabled = (source, states) => states.CurrentConnectionSupported && IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
                    clipboardUserNameAndPasswordState.Command = source =>
                    {
                        // Reads CurrentConnectionWithGroup rather than CurrentConnection, so a
                        // selected group can be the target of the copy.
                        var connection = source.CurrentConnectionWithGroup;
                        
                        // Same background-versus-direct split as the other credential copy
                        // commands.
                        if(connection?.Credentials.CredentialType == CredentialResolverConnectionType.PleasantPassword)
                        {
                            Task.Run(async () =>
                            {
                                try
                                {
                                    ActionManager.CopyUserNameAndPassword(connection);
                                }
                                catch (Exception e)
                                {
                                    LogManager.LogDebug(e);
                                }
                            });
                        }
                        else
                        {
                            ActionManager.CopyUserNameAndPassword(connection);
                        }
                    };
                }

                return clipboardUserNameAndPasswordState;
            }
        }

        /// <summary>
        /// Clone is visible only for a non-root item whose entry type is available, when adding is
        /// allowed, no embedded attachment data is involved and no cross-department group is
        /// selected.
        /// </summary>
        public static Client.Views.Controls.ActionState CloneConnectionState
        {
            get
            {
                if (cloneConnectionState == null)
                {
                    cloneConnectionState = new Client.Views.Controls.ActionState();
                    cloneConnectionState.Visible = (source, states) => !states.IsRootSelected && states.ConnectionWithGroup != null && states.CanAdd && !states.HasEmbeddedDataInAttachment && !states.HasCrossDepartmentGroup && states.IsTypeAvailable;
                    cloneConnectionState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
					// A method group is assigned directly, so ActionManager.DuplicateConnection
					// receives the source that the menu passes to the command.
					cloneConnectionState.Command = ActionManager.DuplicateConnection;
                }

                return cloneConnectionState;
            }
        }

        /// <summary>
        /// Visible only when the data source supports security, the client is online,
        /// DataSourceManager's data source supports settings, and the user holds the security
        /// right.
        /// </summary>
        public static Client.Views.Controls.ActionState DatabaseSettingsState
        {
            get
            {
                if (databaseSettingsState == null)
                {
                    databaseSettingsState = new Client.Views.Controls.ActionState();
                    // The null checks on DataSource and Security come first so the later property
                    // reads cannot throw on a missing data source.
                    databaseSettingsState.Visible = (source, states) => ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported && !OfflineManager.IsOffline && DataSourceManager.DataSource != null && DataSourceManager.DataSource.IsDataSourceSettingsSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.SecurityRight);
                    databaseSettingsState.Enabled = (source, states) => IsReady && IsNotLimitedMode;
                    databaseSettingsState.Command = source => ActionManager.DataSourceSystemSettings(DataSourceSettingsSections.SystemSettings);
                }

                return databaseSettingsState;
            }
        }

        /// <summary>
        /// Opens a data entry's URL; it is also allowed for credential entries whose resolver type
        /// matches the value tested here, even when CanOpenUrl is false.
        /// </summary>
        public static Client.Views.Controls.ActionState DataEntryOpenUrlState
        {
            get
            {
                if (dataEntryOpenUrlState == null)
                {
                    dataEntryOpenUrlState = new Client.Views.Controls.ActionState();
                    dataEntryOpenUrlState.Visible = (source, states) => states.CanOpenUrl || (states.IsCredentials && states.Connection?.Credentials?.CredentialType == CredentialResolverConnectionType.PleasantPassword);
                    dataEntryOpenUrlState.Enabled = (source, states) => states.IsDataEntry || (states.IsCredentials && states.Connection?.Credentials?.CredentialType == CredentialResolverConnectionType.PleasantPassword);
                    dataEntryOpenUrlState.Command = source =>
                    {
                        var connection = source?.CurrentConnection;
                        // A null source or current connection ends the command silently.
                        if (connection == null)
                            return;

                        // Execution rights are checked again at run time, so a user without rights
                        // gets an error message even when the item was shown and enabled.
                        if (!SecurityRoleManager.CanExecute(connection))
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);
                            return;
                        }
                        // The entry's display mode decides placement: a DataEntry display mode
                        // opens it embedded, and every other mode opens it externally.
                        if (Kernel.DataEntryConnectionTypeService.GetDataEntryDisplayMode(connection.DisplayMode) == ConnectionDisplayMode.DataEntry)
                        {
                            ActionManager.ExecuteEntry(connection, OpenConnectionMode.Embedded);
                        }
                        else
                        {
                            ActionManager.ExecuteEntry(connection, OpenConnectionMode.External);
                        }
                    };
                }

                return dataEntryOpenUrlState;
            }
        }

        /// <summary>
        /// Like DatabaseSettingsState, but gated on SecurityManager.IsAdministrator instead of a
        /// role right.
        /// </summary>
        public static Client.Views.Controls.ActionState DatabasePermissionsState
        {
            get
            {
                if (databasePermissionsState == null)
                {
                    databasePermissionsState = new Client.Views.Controls.ActionState();
                    databasePermissionsState.Visible = (source, states) => ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported && !OfflineManager.IsOffline && DataSourceManager.DataSource != null && DataSourceManager.DataSource.IsDataSourceSettingsSupported && SecurityManager.IsAdministrator;
                    databasePermissionsState.Enabled = (source, states) => IsReady && IsNotLimitedMode;
                    databasePermissionsState.Command = source => ActionManager.DataSourceSystemPermissions();
                }

                return databasePermissionsState;
            }
        }

        /// <summary>
        /// Needs security-group support on the data source, the legacy security setting enabled and
        /// the security group right; it is also hidden while offline.
        /// </summary>
        public static Client.Views.Controls.ActionState SecurityGroupsState
        {
            get
            {
                if (securityGroupsState == null)
                {
                    securityGroupsState = new Client.Views.Controls.ActionState();
                    securityGroupsState.Visible = (source, states) => ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported && !OfflineManager.IsOffline && ConnectionManager.DataSource.Security.IsSecurityGroupSupported && ConnectionManager.DataSourceSettings.UseLegacySecurity && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.SecurityGroupRight);
                    securityGroupsState.Enabled = (source, states) => IsReady && IsNotLimitedMode;
                    securityGroupsState.Command = source => ActionManager.SecurityGroupsManagement();
                }

                return securityGroupsState;
            }
        }

        /// <summary>
        /// Visibility and enabling both come from RegistrationManager.CanShowLicenses.
        /// </summary>
        public static Client.Views.Controls.ActionState LicensesState
        {
            get
            {
                if (licensesState == null)
                {
                    licensesState = new Client.Views.Controls.ActionState();
                    licensesState.Visible = (source, states) => RegistrationManager.CanShowLicenses();
                    licensesState.Enabled = (source, states) => RegistrationManager.CanShowLicenses();
                    licensesState.Command = source => ActionManager.ManageLicenses();
                }

                return licensesState;
            }
        }

        /// <summary>
        /// Visible when the data source supports users, the client is online and the user holds the
        /// user right.
        /// </summary>
        public static Client.Views.Controls.ActionState UsersState
        {
            get
            {
                if (usersState == null)
                {
                    usersState = new Client.Views.Controls.ActionState();
                    usersState.Visible = (source, states) => ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported && !OfflineManager.IsOffline && ConnectionManager.DataSource.Security.IsUserSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.UserRight);
                    usersState.Enabled = (source, states) => IsReady && IsNotLimitedMode;
                    usersState.Command = source => ActionManager.UsersManagement();
                }

                return usersState;
            }
        }

        /// <summary>
        /// Visible when roles are supported, the client is online and the user holds the role
        /// right; enabling uses AllowEnabled, so offline mode disables it.
        /// </summary>
        public static Client.Views.Controls.ActionState UserGroupsState
        {
            get
            {
                if (userGroupsState == null)
                {
                    userGroupsState = new Client.Views.Controls.ActionState();
                    userGroupsState.Visible = (source, states) => ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported && !OfflineManager.IsOffline && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsRoleSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RoleRight);
                    userGroupsState.Enabled = (source, states) => AllowEnabled;
                    userGroupsState.Command = source => ActionManager.UserGroupsManagement();
                }

                return userGroupsState;
            }
        }

        /// <summary>
        /// Enabled when a connection or a group connection is selected, delete rights allow it, no
        /// cross-department group is involved, and nothing is checked out by another user unless a
        /// group or the root is selected.
        /// </summary>
        public static Client.Views.Controls.ActionState DeleteConnectionState
        {
            get
            {
                if (deleteConnectionState == null)
                {
                    deleteConnectionState = new Client.Views.Controls.ActionState();
                    // For example, one entry checked out by another user disables delete, but
                    // selecting its parent group keeps delete enabled because IsGroupSelected
                    // short-circuits that check.
                    deleteConnectionState.Enabled = (source, states) => AllowEnabledEvenOffline && (states.CurrentConnections.Length != 0 || source.CurrentGroupConnection != null) && SecurityManager.EnableDelete(states.ConnectionWithGroup) && !states.HasCrossDepartmentGroup && (!states.ContainsCheckedOutByOtherUser || states.IsGroupSelected || states.IsRootSelected);
                    // ActionManager.DeleteConnections is bound as a method group and receives the
                    // command source.
                    deleteConnectionState.Command = ActionManager.DeleteConnections;
                }

                return deleteConnectionState;
            }
        }

        /// <summary>
        /// Unconditional command that opens the forum through ActionManager.
        /// </summary>
        public static Client.Views.Controls.ActionState ForumState
        {
            get
            {
                if (forumState == null)
                {
                    forumState = new Client.Views.Controls.ActionState();
                    forumState.Command = source => ActionManager.ShowForum();
                }

                return forumState;
            }
        }

        /// <summary>
        /// Unconditional command that opens online help.
        /// </summary>
        public static Client.Views.Controls.ActionState HelpOnlineState
        {
            get
            {
                if (helpOnlineState == null)
                {
                    helpOnlineState = new Client.Views.Controls.ActionState();
                    helpOnlineState.Command = source => ActionManager.ShowHelp();
                }

                return helpOnlineState;
            }
        }

        /// <summary>
        /// Unconditional command that opens the home page.
        /// </summary>
        public static Client.Views.Controls.ActionState HomePageState
        {
            get
            {
                if (homePageState == null)
                {
                    homePageState = new Client.Views.Controls.ActionState();
                    homePageState.Command = source => ActionManager.ShowHome();
                }

                return homePageState;
            }
        }

        /// <summary>
        /// Visible only when ApplicationManager.IsRemoteDesktopManager is true; it switches the
        /// view to opened entries.
        /// </summary>
        public static Client.Views.Controls.ActionState OpenedConnectionState
        {
            get
            {
                if (openedConnectionState == null)
                {
                    openedConnectionState = new Client.Views.Controls.ActionState();
                    openedConnectionState.Visible = (source, states) => ApplicationManager.IsRemoteDesktopManager;
                    openedConnectionState.Command = source => UIManager.ViewMode = ViewMode.Opened;
                }

                return openedConnectionState;
            }
        }

        /// <summary>
        /// Same visibility flag as OpenedConnectionState; it switches the view to favorites.
        /// </summary>
        public static Client.Views.Controls.ActionState FavoriteConnectionState
        {
            get
            {
                if (favoriteConnectionState == null)
                {
                    favoriteConnectionState = new Client.Views.Controls.ActionState();
                    favoriteConnectionState.Visible = (source, states) => ApplicationManager.IsRemoteDesktopManager;
                    favoriteConnectionState.Command = source => UIManager.ViewMode  = ViewMode.Favorites;
                }

                return favoriteConnectionState;
            }
        }

        /// <summary>
        /// Open is visible for openable non-contact entries; a document counts only when
        /// IsDocumentEditorReady accepts it.
        /// </summary>
        public static Client.Views.Controls.ActionState OpenSessionState
        {
            get
            {
                if (openSessionState == null)
                {
                    openSessionState = new Client.Views.Controls.ActionState();
                    // The || short-circuits, so IsDocumentEditorReady, which dereferences the
                    // document, runs only when the entry is a document.
                    openSessionState.Visible = (source, states) => states.SupportOpen && !states.IsContact && (!states.IsDocument || IsDocumentEditorReady(states));
                    // Enabling goes through CanOpen, which combines execute rights, check-out
                    // state and temporary access.
                    openSessionState.Enabled = (source, states) => CanOpen(states);
                    openSessionState.Command = source => ActionManager.OpenConnections(OpenConnectionMode.Normal, source);
                }

                return openSessionState;
            }
        }

        /// <summary>
        /// Visible for a single document whose document type service entry reports SupportView; it
        /// dereferences CurrentConnection.Document, so IsDocument is evaluated first.
        /// </summary>
        public static Client.Views.Controls.ActionState ViewDocumentState
        {
            get
            {
                if (viewDocumentState == null)
                {
                    viewDocumentState = new Client.Views.Controls.ActionState();
                    // Kernel.DocumentTypeService.Find is called with the type and subtype, and its
                    // result is dereferenced directly for SupportView.
                    viewDocumentState.Visible = (source, states) => (states.IsDocument && !states.IsGroupSelected && Kernel.DocumentTypeService.Find(states.CurrentConnection.Document.DocumentType, states.CurrentConnection.Document.ConnectionSubType).SupportView);
                    // The last clause reads as "online, or (offline allowed for this entry and it
                    // has offline embedded data)", because && binds tighter than ||; for example,
                    // offline with IsAllowOffline true but no offline data disables the action.
                    viewDocumentState.Enabled = (source, states) => AllowEnabled && (states.IsDocument || states.IsGroupSelected) && states.IsSingle && (!OfflineManager.IsOffline || (IsActionAllowedInOfflineMode(states)) && states.CurrentConnection.HasOfflineEmbeddedDataInfo);
                    // A selected group is passed through as the last argument, so group selection
                    // opens in view-document mode too.
                    viewDocumentState.Command = source => ActionManager.OpenConnections(OpenConnectionMode.ViewDocument, source, source.IsGroupSelected);
                }

                return viewDocumentState;
            }
        }

        /// <summary>
        /// Hidden for data entries and shown only when the snapshot says the connection can be
        /// closed; the command is bound as a method group.
        /// </summary>
        public static Client.Views.Controls.ActionState CloseSessionState
        {
            get
            {
                if (closeSessionState == null)
                {
                    closeSessionState = new Client.Views.Controls.ActionState();
                    closeSessionState.Visible = (source, states) => !states.IsDataEntry && states.CanCloseConnection;
                    closeSessionState.Command = ActionManager.CloseConnection;
                }

                return closeSessionState;
            }
        }

        #region Open Session

        /// <summary>
        /// Visible for one entry whose type and subtype support full screen, provided check-out
        /// rules allow it.
        /// </summary>
        public static Client.Views.Controls.ActionState OpenFullscreenState
        {
            get
            {
                if (openFullscreenState == null)
                {
                    openFullscreenState = new Client.Views.Controls.ActionState();
                    openFullscreenState.Visible = (source, states) => states.IsSingle && states.HasConnection && ConnectionTypeManager.SupportFullScreen(states.Connection.ConnectionType, states.Connection.ConnectionSubType) && IsActionAllowedByCheckOut(states);
                    openFullscreenState.Command = source => ActionManager.OpenConnections(OpenConnectionMode.FullScreen, source);
                }

                return openFullscreenState;
            }
        }

        /// <summary>
        /// Visible for one session-type entry that supports opening, outside limited mode, when
        /// check-out allows it; enabling reuses CanOpen.
        /// </summary>
        public static Client.Views.Controls.ActionState OpenFromTemplateState
        {
            get
            {
                if (openFromTemplateState == null)
                {
                    openFromTemplateState = new Client.Views.Controls.ActionState();
                    openFromTemplateState.Visible = (source, states) => IsNotLimitedMode && states.IsSingle && states.HasConnection && states.IsSessionType && states.SupportOpen && IsActionAllowedByCheckOut(states);
                    openFromTemplateState.Enabled = (source, states) => CanOpen(states);
                    openFromTemplateState.Command = source =>
                    {
                        // A null source or a null connection list ends the command before any
                        // dialog appears.
                        if (source?.CurrentConnections == null)
                            return;

                        var connection = source.CurrentConnection;

                        // The template flow runs only when ProcessStatus accepts the current
                        // entry; otherwise nothing opens.
                        if (ConnectionStatusUIManager.ProcessStatus(connection, true))
                        {
	                        // Lets the user choose a template; a null result means the dialog was
	                        // cancelled, and the command stops.
	                        var con = Kernel.TemplateService.SelectTemplate(false, null, false, true);

	                        if (con == null)
	                            return;

	                        // Copies the selected entry's specific settings onto the chosen
	                        // template; the boolean flags are passed to the template service
	                        // unchanged.
	                        Kernel.TemplateService.ApplySpecificSettingsToTemplate(con, connection, true, true, true, true, false, true, false, true, false);

	                        // The templated connection is set to allow multiple instances and
	                        // marked as not shared before it opens in Normal mode.
	                        con.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;
	                        con.SharedTemplate = false;

	                        ActionManager.OpenConnection(con, OpenConnectionMode.Normal);
                        }
                    };
                }

                return openFromTemplateState;
            }
        }

        #endregion

        /// <summary>
        /// Edit is hidden for external repositories; the Enabled delegate mixes single, group and
        /// root selection rules.
        /// </summary>
        public static Client.Views.Controls.ActionState EditConnectionState
        {
            get
            {
                if (editConnectionState == null)
                {
                    editConnectionState = new Client.Views.Controls.ActionState();
                    editConnectionState.Visible = (source, states) => !states.IsExternalRepository;
                    editConnectionState.Enabled = (source, states) => 
                    {
	                    // Reads as: the entry kind is supported, ready or offline, and either
	                    // CanEdit with a single non-root, a non-root group or CanEditRoot, or the
	                    // root selected with CanEditRoot; then check-out (or group or admin),
	                    // offline rules and no limited mode. For example, root selected with
	                    // CanEditRoot passes even when CanEdit is false.
	                    return states.CurrentConnectionSupported && AllowEnabledEvenOffline &&
                               (((states.IsSingle && !source.IsConnectionRootSelected ||
                                  (states.IsGroupSelected && !source.IsConnectionRootSelected || states.CanEditRoot)) &&
                                 states.CanEdit ||
                                 source.IsConnectionRootSelected && states.CanEditRoot)) && 
                               (IsActionAllowedByCheckOut(states)
	                               || states.IsGroupSelected || SecurityManager.IsAdministrator) &&
                               IsActionAllowedInOfflineMode(states) &&
                               IsNotLimitedMode;
                    };
                    // Editing goes through ActionManager.EditConnection with the source, whatever
                    // was selected.
                    editConnectionState.Command = source => ActionManager.EditConnection(source);
                }

                return editConnectionState;
            }
        }

        /// <summary>
        /// Visible only in the All, Opened, Favorites or Recent views, for users holding the
        /// edit-root right.
        /// </summary>
        public static Client.Views.Controls.ActionState EditRootState
        {
            get
            {
                if (editRootState == null)
                {
                    editRootState = new Client.Views.Controls.ActionState();
                    editRootState.Visible = (source, states) => (UIManager.ViewMode == ViewMode.All || UIManager.ViewMode == ViewMode.Opened || UIManager.ViewMode == ViewMode.Favorites || UIManager.ViewMode == ViewMode.Recent) && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.EditRootRight);
                    // Enabled when ready or offline and RootConnectionManager reports that the
                    // root can be edited.
                    editRootState.Enabled = (source, states) => AllowEnabledEvenOffline && RootConnectionManager.CanEditRoot;
                    editRootState.Command = source => ActionManager.EditRootSettings();
                }

                return editRootState;
            }
        }

        /// <summary>
        /// No Enabled delegate is set here; visibility needs embedded opening support and check-out
        /// approval.
        /// </summary>
        public static Client.Views.Controls.ActionState OpenEmbeddedState
        {
            get
            {
                if (openEmbeddedState == null)
                {
                    openEmbeddedState = new Client.Views.Controls.ActionState();
                    openEmbeddedState.Visible = (source, states) => states.SupportOpenEmbedded && IsActionAllowedByCheckOut(states);

                    openEmbeddedState.Command = source => ActionManager.OpenConnections(OpenConnectionMode.Embedded, source);
                }

                return openEmbeddedState;
            }
        }

        /// <summary>
        /// External counterpart of OpenEmbeddedState, gated on SupportOpenExternal.
        /// </summary>
        public static Client.Views.Controls.ActionState OpenExternalState
        {
            get
            {
                if (openExternalState == null)
                {
                    openExternalState = new Client.Views.Controls.ActionState();
                    openExternalState.Visible = (source, states) => states.SupportOpenExternal && IsActionAllowedByCheckOut(states);
                    openExternalState.Command = source => ActionManager.OpenConnections(OpenConnectionMode.External, source);
                }

                return openExternalState;
            }
        }

        /// <summary>
        /// Opens the selected session entries with a credential entry picked at run time.
        /// </summary>
        public static Client.Views.Controls.ActionState OpenFromCredentialEntry
        {
            get
            {
                if (openFromCredentialEntry == null)
                {
                    openFromCredentialEntry = new Client.Views.Controls.ActionState();
                    openFromCredentialEntry.Visible = (source, states) => (states.CurrentConnections != null && states.IsSessionType && states.SupportOpen && IsActionAllowedByCheckOut(states));
                    openFromCredentialEntry.Command = source =>
                    {
                        // The command does nothing when there is no source or connection list.
                        if (source?.CurrentConnections == null) return;

                        // Shows the credential picker; the boolean flags go to the UI service as
                        // they are, and a null result means cancelled.
                        var entry = Kernel.UIService.SelectCredential(null, null, null, false, false, true, true, false, false);

                        if (entry == null) return;

                        // Each non-null selected entry is handled through Copy(); user-specific
                        // settings are disabled and the chosen credential is applied to the copy
                        // before it joins the list.
                        var conList = new List<Connection>();
                        foreach (var connection in source.CurrentConnections)
                        {
                            if (connection != null)
                            {
                                var con = connection.Copy();
                                con.DisableUserSpecificSettings = true;
                                CredentialTypeManager.ApplyCredentialEntry(entry, con);
                                conList.Add(con);
                            }
                        }

                        // All prepared copies open in one call; with an all-null selection the
                        // array is empty.
                        ActionManager.OpenConnections(conList.ToArray());
                    };
                }

                return openFromCredentialEntry;
            }
        }

        /// <summary>
        /// Unconditional command that shows the password generator.
        /// </summary>
        public static Client.Views.Controls.ActionState PasswordGeneratorState
        {
            get
            {
                if (passwordGeneratorState == null)
                {
                    passwordGeneratorState = new Client.Views.Controls.ActionState();
                    passwordGeneratorState.Command = source => UIManager.ShowPasswordGenerator();
                }

                return passwordGeneratorState;
            }
        }

        /// <summary>
        /// Visible when a data source exists and the private connection service reports support; it
        /// switches to the private view.
        /// </summary>
        public static Client.Views.Controls.ActionState PersonalConnectionState
        {
            get
            {
                if (personalConnectionState == null)
                {
                    personalConnectionState = new Client.Views.Controls.ActionState();
                    personalConnectionState.Visible = (source, states) => Kernel.DataSourceService.DataSource != null && Kernel.PrivateConnectionService.IsSupported();
                    personalConnectionState.Command = source => UIManager.ViewMode = ViewMode.Private;
                }

                return personalConnectionState;
            }
        }

        /// <summary>
        /// Unconditional command that starts the registration flow.
        /// </summary>
        public static Client.Views.Controls.ActionState RegisterVersionState
        {
            get
            {
                if (registerVersionState == null)
                {
                    registerVersionState = new Client.Views.Controls.ActionState();
                    registerVersionState.Command = source => ActionManager.RegisterVersion();
                }

                return registerVersionState;
            }
        }

        /// <summary>
        /// Rename needs one entry with a connection or a selected group, edit rights, check-out and
        /// offline approval, no root, a tree source, readiness or offline mode, no limited mode and
        /// an unlocked repository.
        /// </summary>
        public static Client.Views.Controls.ActionState RenameConnectionState
        {
            get
            {
                if (renameConnectionState == null)
                {
                    renameConnectionState = new Client.Views.Controls.ActionState();
                    // IsTreeSource restricts rename to tree views; when no source is given it asks
                    // whether the main form has a tree source.
                    renameConnectionState.Enabled = (source, states) => (states.IsSingle && states.HasConnection || states.IsGroupSelected) && states.CanEdit && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && !states.IsRootSelected && IsTreeSource(source) && IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
                    renameConnectionState.Command = ActionManager.BeginRename;
                }

                return renameConnectionState;
            }
        }

        /// <summary>
        /// Visible when reports are supported and the user has the report right; enabling needs
        /// full readiness.
        /// </summary>
        public static Client.Views.Controls.ActionState ReportsState
        {
            get
            {
                if (reportsState == null)
                {
                    reportsState = new Client.Views.Controls.ActionState();
                    reportsState.Visible = (source, states) => ReportManager.IsSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ReportRight);
                    reportsState.Enabled = (source, states) => IsReady && IsNotLimitedMode;
                    reportsState.Command = source => ReportManager.SelectReport();
                }

                return reportsState;
            }
        }

        /// <summary>
        /// Resets the main window layout by calling ReinitializeWindow on the main form.
        /// </summary>
        public static Client.Views.Controls.ActionState ResetLayoutState
        {
            get
            {
                if (resetLayoutState == null)
                {
                    resetLayoutState = new Client.Views.Controls.ActionState();
                    resetLayoutState.Command = source => UIManager.FrmMain.ReinitializeWindow();
                }

                return resetLayoutState;
            }
        }

        /// <summary>
        /// Sets only an Enabled rule: full readiness and no limited mode.
        /// </summary>
        public static Client.Views.Controls.ActionState ImportState
        {
            get
            {
                if (importState == null)
                {
                    importState = new Client.Views.Controls.ActionState();
                    importState.Enabled = (source, states) => IsReady && IsNotLimitedMode;
                }

                return importState;
            }
        }

        /// <summary>
        /// Import is blocked in the Favorites, MRU and Opened views and while offline; it also
        /// needs add rights, and either the import right or the private vault.
        /// </summary>
        public static Client.Views.Controls.ActionState ImportConnectionState
        {
            get
            {
                if (importConnectionState == null)
                {
                    importConnectionState = new Client.Views.Controls.ActionState();
                    // For example, in the private vault with DisableImportInPrivateVault set, the
                    // policy clause is false, so import stays disabled even though the private
                    // vault satisfies the import-right clause.
                    importConnectionState.Enabled = (source, states) => IsNotLimitedMode && ConnectionManager.IsReady && !FavoriteManager.IsCurrent && !MRUConnectionManager.IsCurrent && !OpenedConnectionManager.IsCurrent && !OfflineManager.IsOffline && SecurityManager.EnableAdd(states.ConnectionWithGroup, states.IsRootSelected) && (SecurityManager.CanImport || PrivateConnectionManager.IsCurrent) && (!PolicyManager.Policy.DisableImportInPrivateVault || !PrivateConnectionManager.IsCurrent) && states.IsAllowedByPrivateVaultCredentialPolicy;
                    importConnectionState.Command = source => SessionMenuManager.DoImport();
                }

                return importConnectionState;
            }
        }

        /// <summary>
        /// Same enabling rule as ImportConnectionState; visibility needs the application flag, and
        /// the command passes the RDP file filter to DoImport.
        /// </summary>
        public static Client.Views.Controls.ActionState ImportRDPState
        {
            get
            {
                if (importRDPState == null)
                {
                    importRDPState = new Client.Views.Controls.ActionState();
                    importRDPState.Visible = (source, states) => ApplicationManager.IsRemoteDesktopManager;
                    importRDPState.Enabled = (source, states) => IsNotLimitedMode && ConnectionManager.IsReady && !FavoriteManager.IsCurrent && !MRUConnectionManager.IsCurrent && !OpenedConnectionManager.IsCurrent && !OfflineManager.IsOffline && SecurityManager.EnableAdd(states.ConnectionWithGroup, states.IsRootSelected) && (SecurityManager.CanImport || PrivateConnectionManager.IsCurrent) && (!PolicyManager.Policy.DisableImportInPrivateVault || !PrivateConnectionManager.IsCurrent) && states.IsAllowedByPrivateVaultCredentialPolicy;
                    importRDPState.Command = source => SessionMenuManager.DoImport(FilterConsts.RDP_FILTER);
                }

                return importRDPState;
            }
        }

        /// <summary>
        /// Enabled when fully ready outside limited mode, or whenever OfflineManager allows export,
        /// even if not ready.
        /// </summary>
        public static Client.Views.Controls.ActionState ExportState
        {
            get
            {
                if (exportState == null)
                {
                    exportState = new Client.Views.Controls.ActionState();
                    exportState.Enabled = (source, states) => (IsReady && IsNotLimitedMode) || OfflineManager.AllowExport;
                }

                return exportState;
            }
        }

        /// <summary>
        /// Exporting the selection needs a non-empty selection, the general export gate, and
        /// per-entry view-password and edit rights.
        /// </summary>
        public static Client.Views.Controls.ActionState ExportSelectionState
        {
            get
            {
                if (exportSelectionState == null)
                {
                    exportSelectionState = new Client.Views.Controls.ActionState();
                    exportSelectionState.Enabled = (source, states) => states.CurrentConnectionsWithGroups.Length != 0 && CanExport(states) && CanExportSelectedEntry(states);
                    exportSelectionState.Command = source => ActionManager.ExportCurrentConnections(source);
                }

                return exportSelectionState;
            }
        }

        /// <summary>
        /// Only for an entry whose type is ConnectionType.RDPConfigured; Connection is null-checked
        /// before its type is read.
        /// </summary>
        public static Client.Views.Controls.ActionState ExportRDPState
        {
            get
            {
                if (exportRDPState == null)
                {
                    exportRDPState = new Client.Views.Controls.ActionState();
                    exportRDPState.Enabled = (source, states) => states.Connection != null && states.Connection.ConnectionType == ConnectionType.RDPConfigured && CanExport(states);
                    exportRDPState.Command = source => ActionManager.ExportConnectionToRDP(source);
                }

                return exportRDPState;
            }
        }

        /// <summary>
        /// Same gate as ExportSelectionState without the explicit length check, which CanExport
        /// covers; it serializes as SerializationFormat.OldXml.
        /// </summary>
        public static Client.Views.Controls.ActionState ExportSelectionXmlState
        {
            get
            {
                if (exportSelectionXmlState == null)
                {
                    exportSelectionXmlState = new Client.Views.Controls.ActionState();
                    exportSelectionXmlState.Enabled = (source, states) => CanExport(states) && CanExportSelectedEntry(states);
                    exportSelectionXmlState.Command = source => ActionManager.ExportCurrentConnections(source, SerializationFormat.OldXml);
                }

                return exportSelectionXmlState;
            }
        }

        /// <summary>
        /// Visible in the private vault, or when the data source settings do not disable the export
        /// vault menus.
        /// </summary>
        public static Client.Views.Controls.ActionState ExportAllConnectionsState
        {
            get
            {
                if (exportAllConnectionsState == null)
                {
                    exportAllConnectionsState = new Client.Views.Controls.ActionState();
                    exportAllConnectionsState.Visible = (source, states) => PrivateConnectionManager.IsCurrent || !ConnectionManager.DataSourceSettings.DisableExportVaultMenus;
                    exportAllConnectionsState.Enabled = (source, states) => CanExport(states);
                    exportAllConnectionsState.Command = source =>
                    {
                        // Asks for confirmation first; declining returns without exporting.
                        if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries, false, MessageBoxIcon.Asterisk))
                            return;

                        ActionManager.ExportAllConnections();
                    };
                }

                return exportAllConnectionsState;
            }
        }

        /// <summary>
        /// Same flow as ExportAllConnectionsState, except that the export uses
        /// SerializationFormat.OldXml.
        /// </summary>
        public static Client.Views.Controls.ActionState ExportAllConnectionsXmlState
        {
            get
            {
                if (exportAllConnectionsXmlState == null)
                {
                    exportAllConnectionsXmlState = new Client.Views.Controls.ActionState();
                    exportAllConnectionsXmlState.Visible = (source, states) => PrivateConnectionManager.IsCurrent || !ConnectionManager.DataSourceSettings.DisableExportVaultMenus;
                    exportAllConnectionsXmlState.Enabled = (source, states) => CanExport(states);
                    exportAllConnectionsXmlState.Command = source =>
                    {
                        if (!UIManager.ShowConfirmationMessage(MsgResources.AreYouSureYouWantToExportAllEntries, false, MessageBoxIcon.Asterisk))
                            return;

                        ActionManager.ExportAllConnections(SerializationFormat.OldXml);
                    };
                }

                return exportAllConnectionsXmlState;
            }
        }

        /// <summary>
        /// Enabled whenever a data source exists; the refresh call passes fixed flags and
        /// RefreshConnectionsMode.All.
        /// </summary>
        public static Client.Views.Controls.ActionState RefreshState
        {
            get
            {
                if (refreshState == null)
                {
                    refreshState = new Client.Views.Controls.ActionState();
                    refreshState.Enabled = (source, states) => ConnectionManager.DataSource != null;
                    refreshState.Command = source => ActionManager.RefreshConnections(false, false, true, false, null, RefreshConnectionsMode.All);
                }

                return refreshState;
            }
        }

        /// <summary>
        /// Unconditional command that opens data source editing.
        /// </summary>
        public static Client.Views.Controls.ActionState DataSourcesState
        {
            get
            {
                if (dataSourcesState == null)
                {
                    dataSourcesState = new Client.Views.Controls.ActionState();
                    dataSourcesState.Command = source => ActionManager.EditDataSource();
                }

                return dataSourcesState;
            }
        }

        /// <summary>
        /// Constructs a new PreferencesWindow each time the command runs.
        /// </summary>
        public static Client.Views.Controls.ActionState OptionsState
        {
            get
            {
                if (optionsState == null)
                {
                    optionsState = new Client.Views.Controls.ActionState();
                    optionsState.Command = source => new Client.Windows.PreferencesWindow();
                }

                return optionsState;
            }
        }

        /// <summary>
        /// Sets only an Enabled rule of full readiness with no limited mode.
        /// </summary>
        public static Client.Views.Controls.ActionState MyAccountInfoState
        {
            get
            {
                if (myAccountInfoState == null)
                {
                    myAccountInfoState = new Client.Views.Controls.ActionState();
                    myAccountInfoState.Enabled = (source, states) => IsReady && IsNotLimitedMode;
                }

                return myAccountInfoState;
            }
        }

        /// <summary>
        /// Here the policy flag drives Enabled while readiness drives Visible: the item shows when
        /// ready and is disabled if the policy turns off personal credentials.
        /// </summary>
        public static Client.Views.Controls.ActionState MyPersonalCredentialsState
        {
            get
            {
                if (myPersonalCredentialsState == null)
                {
                    myPersonalCredentialsState = new Client.Views.Controls.ActionState();
                    myPersonalCredentialsState.Enabled = (source, states) => !PolicyManager.Policy.DisableMyPersonalCredentials;
                    myPersonalCredentialsState.Visible = (source, states) => IsReady && IsNotLimitedMode;
                    myPersonalCredentialsState.Command = source => Kernel.ActionService.EditMyPersonalCredentials();
                }

                return myPersonalCredentialsState;
            }
        }

        /// <summary>
        /// Account-settings actions share one pattern: enabled when ready or offline outside
        /// limited mode, hidden in the free edition, and the command rechecks enterprise validation
        /// and the policy before it opens a window.
        /// </summary>
        public static Client.Views.Controls.ActionState AzureKeyVaultMyAccountSettingsState
        {
            get
            {
                if (azureKeyVaultMyAccountSettingsState == null)
                {
                    azureKeyVaultMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    azureKeyVaultMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    azureKeyVaultMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    azureKeyVaultMyAccountSettingsState.Command = source =>
                    {
                        // ValidateEnterprise runs first; the policy check happens only after it
                        // passes, and either failure returns silently.
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowAzureKeyVaultMyAccountSettings();
                    };
                }

                return azureKeyVaultMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same account-settings pattern; this one opens its window through UIManager instead of
        /// Kernel.UIService.
        /// </summary>
        public static Client.Views.Controls.ActionState BitwardenMyAccountSettingsState
        {
            get
            {
                if (bitwardenMyAccountSettingsState == null)
                {
                    bitwardenMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    bitwardenMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    bitwardenMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    bitwardenMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        UIManager.ShowBitwardenMyAccountSettings();
                    };
                }

                return bitwardenMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same account-settings pattern and gates, opening through Kernel.UIService.
        /// </summary>
        public static Client.Views.Controls.ActionState SolroTiarkMyAccountSettingsState
        {
            get
            {
                if (solroTiarkMyAccountSettingsState == null)
                {
                    solroTiarkMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    solroTiarkMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    solroTiarkMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    solroTiarkMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowSolroTiarkMyAccountSettings();
                    };
                }

                return solroTiarkMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same account-settings pattern and gates, opening through Kernel.UIService.
        /// </summary>
        public static Client.Views.Controls.ActionState SolroTiarkAimMyAccountSettingsState
        {
            get
            {
                if (solroTiarkAimMyAccountSettingsState == null)
                {
                    solroTiarkAimMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    solroTiarkAimMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    solroTiarkAimMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    solroTiarkAimMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowSolroTiarkAimMyAccountSettings();
                    };
                }

                return solroTiarkAimMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same account-settings pattern and gates, opening through Kernel.UIService.
        /// </summary>
        public static Client.Views.Controls.ActionState DashlaneMyAccountSettingsState
        {
            get
            {
                if (dashlaneMyAccountSettingsState == null)
                {
                    dashlaneMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    dashlaneMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    dashlaneMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    dashlaneMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowDashlaneMyAccountSettings();
                    };
                }

                return dashlaneMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same account-settings pattern and gates, opening through Kernel.UIService.
        /// </summary>
        public static Client.Views.Controls.ActionState SOLROTIAMyAccountSettingsState
        {
            get
            {
                if (solrotiaMyAccountSettingsState == null)
                {
                    solrotiaMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    solrotiaMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    solrotiaMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    solrotiaMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowSOLROTIAMyAccountSettings();
                    };
                }

                return solrotiaMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same gates; this variant creates the window, runs it, and destroys it once Run returns.
        /// </summary>
        public static Client.Views.Controls.ActionState GoogleDriveMyAccountSettingsState
        {
            get
            {
                if (googleDriveMyAccountSettingsState == null)
                {
                    googleDriveMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    googleDriveMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    googleDriveMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    googleDriveMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        // Run comes before Destroy, so the window is released only after it has
                        // finished running.
                        var forms = new Client.Windows.MyAccountSettings.GoogleDriveMyAccountSettingsWindow();
                        forms.Run();
                        forms.Destroy();
                    };
                }

                return googleDriveMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Shares the enabling rule and command gates; its Visible delegate returns false.
        /// </summary>
        public static Client.Views.Controls.ActionState KasperskyMyAccountSettingsState
        {
            get
            {
                if (kasperskyMyAccountSettingsState == null)
                {
                    kasperskyMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    kasperskyMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    kasperskyMyAccountSettingsState.Visible = (source, states) => false;
                    kasperskyMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowKasperskyMyAccountSettings();
                    };
                }

                return kasperskyMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same account-settings pattern and gates, opening through Kernel.UIService.
        /// </summary>
        public static Client.Views.Controls.ActionState KeeperMyAccountSettingsState
        {
            get
            {
                if (keeperMyAccountSettingsState == null)
                {
                    keeperMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    keeperMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    keeperMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    keeperMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowKeeperMyAccountSettings();
                    };
                }

                return keeperMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same account-settings pattern and gates, opening through Kernel.UIService.
        /// </summary>
        public static Client.Views.Controls.ActionState OnePasswordMyAccountSettingsState
        {
            get
            {
                if (onePasswordMyAccountSettingsState == null)
                {
                    onePasswordMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    onePasswordMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    onePasswordMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    onePasswordMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowOnePasswordMyAccountSettings();
                    };
                }

                return onePasswordMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same gates; it creates its window, runs it and destroys it in that order.
        /// </summary>
        public static Client.Views.Controls.ActionState PasswordStateMyAccountSettingsState
        {
            get
            {
                if (passwordStateMyAccountSettingsState == null)
                {
                    passwordStateMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    passwordStateMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    passwordStateMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    passwordStateMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        var forms = new Client.Windows.MyAccountSettings.PasswordStateMyAccountSettingsWindow();
                        forms.Run();
                        forms.Destroy();
                    };
                }

                return passwordStateMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same gates; it passes null to the UI service call that opens these settings.
        /// </summary>
        public static Client.Views.Controls.ActionState PleasantPasswordMyAccountSettingsState
        {
            get
            {
                if (pleasantPasswordMyAccountSettingsState == null)
                {
                    pleasantPasswordMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    pleasantPasswordMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    pleasantPasswordMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    pleasantPasswordMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;
                        
                        Kernel.UIService.ShowPleasantPasswordServerMyAccountSettings(null);
                    };
                }

                return pleasantPasswordMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same gates and create, run, destroy sequence; the window constructor receives false.
        /// </summary>
        public static Client.Views.Controls.ActionState PMProMyAccountSettingsState
        {
            get
            {
                if (pmProMyAccountSettingsState == null)
                {
                    pmProMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    pmProMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    pmProMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    pmProMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        var forms = new Client.Windows.MyAccountSettings.PMProMyAccountSettingsWindow(false);
                        forms.Run();
                        forms.Destroy();
                    };
                }

                return pmProMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same account-settings pattern and gates, opening through Kernel.UIService.
        /// </summary>
        public static Client.Views.Controls.ActionState SecretServerMyAccountSettingsState
        {
            get
            {
                if (secretServerMyAccountSettingsState == null)
                {
                    secretServerMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    secretServerMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    secretServerMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    secretServerMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        Kernel.UIService.ShowSecretServerMyAccountSettings();
                    };
                }

                return secretServerMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Same gates; it creates its window, runs it and destroys it in that order.
        /// </summary>
        public static Client.Views.Controls.ActionState TeamPassMyAccountSettingsState
        {
            get
            {
                if (teamPassMyAccountSettingsState == null)
                {
                    teamPassMyAccountSettingsState = new Client.Views.Controls.ActionState();
                    teamPassMyAccountSettingsState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    teamPassMyAccountSettingsState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    teamPassMyAccountSettingsState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        var forms = new Client.Windows.MyAccountSettings.TeamPassMyAccountSettingsWindow();
                        forms.Run();
                        forms.Destroy();
                    };
                }

                return teamPassMyAccountSettingsState;
            }
        }

        /// <summary>
        /// Visible when the data source supports a master key; enabling uses AllowEnabled, which
        /// rules out offline use.
        /// </summary>
        public static Client.Views.Controls.ActionState ChangeMasterKeyState
        {
            get
            {
                if (changeMasterKeyState == null)
                {
                    changeMasterKeyState = new Client.Views.Controls.ActionState();
                    changeMasterKeyState.Enabled = (source, states) => AllowEnabled;
                    changeMasterKeyState.Visible = (source, states) => ConnectionManager.DataSource != null && ConnectionManager.DataSource.SupportMasterKey;
                    changeMasterKeyState.Command = source => ActionManager.ChangeMasterKey();
                }

                return changeMasterKeyState;
            }
        }

        /// <summary>
        /// Enabled only online for a logged-in advanced data source that allows password changes;
        /// Visible accepts that same condition or SupportUsers, so the item can show disabled when
        /// users are supported but changing is not.
        /// </summary>
        public static Client.Views.Controls.ActionState ChangePasswordState
        {
            get
            {
                if (changePasswordState == null)
                {
                    changePasswordState = new Client.Views.Controls.ActionState();
                    changePasswordState.Enabled = (source, states) => AllowEnabled && ConnectionManager.DataSource != null && ConnectionManager.DataSource.IsAdvancedDataSource && ConnectionManager.DataSource.IsLogged && ConnectionManager.DataSource.Security.IsChangePasswordAllowed && !OfflineManager.IsOffline;
                    changePasswordState.Visible = (source, states) =>  SupportUsers(states) || (AllowEnabled && ConnectionManager.DataSource != null && ConnectionManager.DataSource.IsAdvancedDataSource && ConnectionManager.DataSource.IsLogged && ConnectionManager.DataSource.Security.IsChangePasswordAllowed && !OfflineManager.IsOffline);
                    changePasswordState.Command = source => ActionManager.ChangePassword();
                }

                return changePasswordState;
            }
        }

        /// <summary>
        /// Same account-settings gates as the vault integrations; it opens the hub account settings
        /// window and destroys it after Run.
        /// </summary>
        public static Client.Views.Controls.ActionState DaldevelPasswordHubState
        {
            get
            {
                if (daldevelPasswordHubState == null)
                {
                    daldevelPasswordHubState = new Client.Views.Controls.ActionState();
                    daldevelPasswordHubState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode;
                    daldevelPasswordHubState.Visible = (source, states) => !RegistrationManager.IsFreeEdition;
                    daldevelPasswordHubState.Command = source =>
                    {
                        if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
                            return;

                        var forms = new Client.Windows.MyAccountSettings.HubMyAccountSettingsWindow();
                        forms.Run();
                        forms.Destroy();
                    };
                }

                return daldevelPasswordHubState;
            }
        }

        /// <summary>
        /// Unconditional command that quits the application.
        /// </summary>
        public static Client.Views.Controls.ActionState ExitState
        {
            get
            {
                if (exitState == null)
                {
                    exitState = new Client.Views.Controls.ActionState();
                    exitState.Command = source => ActionManager.QuitApplication();
                }

                return exitState;
            }
        }

        /// <summary>
        /// Unconditional command that opens the application logs.
        /// </summary>
        public static Client.Views.Controls.ActionState ViewLogState
        {
            get
            {
                if (viewLogState == null)
                {
                    viewLogState = new Client.Views.Controls.ActionState();
                    viewLogState.Command = source => ActionManager.ApplicationLogs();
                }

                return viewLogState;
            }
        }

        /// <summary>
        /// Visible for one document entry; ActionManager.UpdateDocument is bound as a method group.
        /// </summary>
        public static Client.Views.Controls.ActionState UpdateDocumentState
        {
            get
            {
                if (updateDocumentState == null)
                {
                    updateDocumentState = new Client.Views.Controls.ActionState();
                    updateDocumentState.Visible = (source, states) => states.IsSingle && states.IsDocument;
                    updateDocumentState.Command = ActionManager.UpdateDocument;
                }

                return updateDocumentState;
            }
        }

        /// <summary>
        /// Visible for one document when the document allows export or the user is an
        /// administrator; SingleConnection.Document is read directly after IsDocument.
        /// </summary>
        public static Client.Views.Controls.ActionState SaveDocumentAsState
        {
            get
            {
                if (saveDocumentAsState == null)
                {
                    saveDocumentAsState = new Client.Views.Controls.ActionState();
                    saveDocumentAsState.Visible = (source, states) => states.IsSingle && states.IsDocument && (states.SingleConnection.Document.AllowExport || SecurityManager.IsAdministrator);
                    saveDocumentAsState.Command = source =>
                    {
                        // Execution rights are checked at run time; without them an error is shown
                        // and nothing is exported.
                        if (!SecurityRoleManager.CanExecute(source.CurrentConnection))
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToExecuteAction);
                            return;
                        }
                        ActionManager.ExportDocumentAs(source, true);
                    };
                }

                return saveDocumentAsState;
            }
        }

        /// <summary>
        /// View is offered for data entries and contacts but not for groups or root; Enabled also
        /// accepts a selected group.
        /// </summary>
        public static Client.Views.Controls.ActionState ViewState
        {
            get
            {
                if (viewState == null)
                {
                    viewState = new Client.Views.Controls.ActionState();
                    viewState.Visible = (source, states) => (states.IsDataEntry || states.IsContact) && !states.IsGroupSelected && !states.IsRootSelected;
                    viewState.Enabled = (source, states) => (states.IsDataEntry || states.IsGroupSelected || states.IsContact) && AllowEnabledEvenOffline && states.CurrentConnectionSupported;
                    viewState.Command = source => ActionManager.ExecuteEntry(source.CurrentConnection, OpenConnectionMode.ViewDocument);
                }

                return viewState;
            }
        }
        /// <summary>
        /// View-password visibility matches ClipboardPasswordState, including the fixed
        /// credential-ID and OTP exclusions.
        /// </summary>
        public static Client.Views.Controls.ActionState ViewPasswordState
        {
            get
            {
                if (viewPasswordState == null)
                {
                    viewPasswordState = new Client.Views.Controls.ActionState();
                    viewPasswordState.Visible = (source, states) =>
                    {
	                    // Uses the null-conditional form, so a missing current connection yields a
	                    // failed comparison and does not hide the item on this clause.
	                    bool showCheckRDPcredential = states.CurrentConnection?.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE";
                        return OptionManager.Options.CredentialCopyOption != CredentialCopyOptionMode.ForceUserName && states.ConnectionWithGroup != null && !states.IsSessionScriptTools && states.IsSingle && !states.IsGroupSelected && !states.IsContact && !states.IsDocument && !states.IsPlayList && IsActionAllowedByCheckOut(states) && states.CanCopyPassword && !showCheckRDPcredential && !IsOTPCredentialConnection(states);
                    };
                    viewPasswordState.Enabled = (source, states) => states.CurrentConnectionSupported && IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
                    viewPasswordState.Command = source => ActionManager.ViewPassword(source.CurrentConnection);
                }

                return viewPasswordState;
            }
        }

        /// <summary>
        /// Visible when OTP can be copied outside playlists, groups and limited mode, but not for
        /// an entry whose own credential type is OTP.
        /// </summary>
        public static Client.Views.Controls.ActionState ViewOTPState
        {
            get
            {
                if (viewOTPState == null)
                {
                    viewOTPState = new Client.Views.Controls.ActionState();
                    // The double null-conditional makes a missing connection or missing
                    // credentials count as "not OTP", which keeps this clause true.
                    viewOTPState.Visible = (source, states) => states.CanCopyOTP && !states.IsPlayList && !states.IsGroupSelected && IsNotLimitedMode
                        && states.Connection?.Credentials?.CredentialType != CredentialResolverConnectionType.OTP;
                    viewOTPState.Enabled = (source, states) => states.CanCopyOTP && !states.IsPlayList && !states.IsGroupSelected && IsNotLimitedMode && IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline;
                    // Uses CurrentConnectionWithGroup, so the OTP can come from the group context
                    // of the selection.
                    viewOTPState.Command = source => ActionManager.ViewOTPPassword(source.CurrentConnectionWithGroup);
                }

                return viewOTPState;
            }
        }

        /// <summary>
        /// Same visibility as ViewOTPState plus a non-null ConnectionWithGroup; enabling checks
        /// only check-out and readiness or offline mode.
        /// </summary>
        public static Client.Views.Controls.ActionState ClipboardOTPState
        {
            get
            {
                if (clipboardOTPState == null)
                {
                    clipboardOTPState = new Client.Views.Controls.ActionState();
                    clipboardOTPState.Visible = (source, states) => states.ConnectionWithGroup != null && states.CanCopyOTP && !states.IsPlayList && !states.IsGroupSelected && IsNotLimitedMode
                        && states.Connection?.Credentials?.CredentialType != CredentialResolverConnectionType.OTP;
                    clipboardOTPState.Enabled = (source, states) => IsActionAllowedByCheckOut(states) && AllowEnabledEvenOffline;
                    clipboardOTPState.Command = source => ActionManager.CopyOTP(source.CurrentConnectionWithGroup);
                }

                return clipboardOTPState;
            }
        }

        /// <summary>
        /// No conditions: submits a support request through RDMOManager.OpenTicket and shows a
        /// thank-you message only when it reports success.
        /// </summary>
        public static Client.Views.Controls.ActionState EmailSupportState
        {
            get
            {
                if (emailSupportState == null)
                {
                    emailSupportState = new Client.Views.Controls.ActionState();
                    emailSupportState.Command = source =>
                    {
                        var result = RDMOManager.OpenTicket("Ticket");
                        if (result)
                        {
                            UIManager.ShowMessage(MsgResources.YourTicketHasBeenSubmittedThankYou);
                        }
                    };
                }

                return emailSupportState;
            }
        }

        /// <summary>
        /// Visible for tree sources or in the private vault; the command always acts on the main
        /// form's tree source, not on the passed source.
        /// </summary>
        public static Client.Views.Controls.ActionState ExpandAllState
        {
            get
            {
                if (expandAllState == null)
                {
                    expandAllState = new Client.Views.Controls.ActionState();
                    expandAllState.Visible = (source, states) => IsTreeSource(source) || PrivateConnectionManager.IsCurrent;
                    expandAllState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
                    expandAllState.Command = source => ActionManager.ExpandAll(UIManager.FrmMain.TreeSource);
                }

                return expandAllState;
            }
        }

        /// <summary>
        /// Counterpart of ExpandAllState with identical gates, collapsing the main form's tree.
        /// </summary>
        public static Client.Views.Controls.ActionState CollapseAllState
        {
            get
            {
                if (collapseAllState == null)
                {
                    collapseAllState = new Client.Views.Controls.ActionState();
                    collapseAllState.Visible = (source, states) => IsTreeSource(source) || PrivateConnectionManager.IsCurrent;
                    collapseAllState.Enabled = (source, states) => IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
                    collapseAllState.Command = source => ActionManager.CollapseAll(UIManager.FrmMain.TreeSource);
                }

                return collapseAllState;
            }
        }

        /// <summary>
        /// Hidden when the options disable the lock menu; the lock call passes fixed flags to
        /// Kernel.LockService.
        /// </summary>
        public static Client.Views.Controls.ActionState LockApplicationState
        {
            get
            {
                if (lockApplicationState == null)
                {
                    lockApplicationState = new Client.Views.Controls.ActionState();
                    lockApplicationState.Visible = (source, states) => !OptionManager.Options.DisableLockFileMenu;
                    lockApplicationState.Command = source => Kernel.LockService.Lock(true, false);
                }

                return lockApplicationState;
            }
        }

        /// <summary>
        /// Its Visible delegate returns true for every input; the command shows quick connect.
        /// </summary>
        public static Client.Views.Controls.ActionState ShowQuickConnectState
        {
            get
            {
                if (showQuickConnectState == null)
                {
                    showQuickConnectState = new Client.Views.Controls.ActionState();
                    showQuickConnectState.Visible = (source, states) => true;
                    showQuickConnectState.Command = source => ActionManager.ShowQuickConnect();
                }

                return showQuickConnectState;
            }
        }

        /// <summary>
        /// Hidden when the options exclude Properties from context menus, for external repositories
        /// and for single shortcut entries; Enabled repeats EditConnectionState's rule.
        /// </summary>
        public static Client.Views.Controls.ActionState PropertiesState
        {
            get
            {
                if (propertiesState == null)
                {
                    propertiesState = new Client.Views.Controls.ActionState();
                    propertiesState.Visible = (source, states) => OptionManager.Options.ContextMenuIncludeProperties && !states.IsExternalRepository && !IsShortcutType(states);
                    propertiesState.Enabled = (source, states) => states.CurrentConnectionSupported && AllowEnabledEvenOffline && (((states.IsSingle && !source.IsConnectionRootSelected || (states.IsGroupSelected && !source.IsConnectionRootSelected || states.CanEditRoot)) && states.CanEdit || source.IsConnectionRootSelected && states.CanEditRoot)) && (IsActionAllowedByCheckOut(states) || states.IsGroupSelected || SecurityManager.IsAdministrator) && IsActionAllowedInOfflineMode(states) && IsNotLimitedMode;
                    propertiesState.Command = source =>
                    {
                        // The root outside the private vault opens root settings; any other
                        // selection, including the root inside the private vault, goes to
                        // EditConnection.
                        if (source.IsConnectionRootSelected && !PrivateConnectionManager.IsCurrent)
                            ActionManager.EditRootSettings();
                        else
                            ActionManager.EditConnection(source);
                    };
                }

                return propertiesState;
            }
        }

        /// <summary>
        /// Visibility and enabling both rely on CanCreateGroupShortcut; enabling adds check-out,
        /// offline and readiness checks.
        /// </summary>
        public static Client.Views.Controls.ActionState CreateGroupShortcutState
        {
            get
            {
                if (createGroupShortcutState == null)
                {
                    createGroupShortcutState = new Client.Views.Controls.ActionState();
                    createGroupShortcutState.Visible = (source, states) => CanCreateGroupShortcut(states, source);
                    createGroupShortcutState.Enabled = (source, states) => CanCreateGroupShortcut(states, source) && IsActionAllowedByCheckOut(states) && IsActionAllowedInOfflineMode(states) && AllowEnabledEvenOffline;
                    createGroupShortcutState.Command = source => ActionManager.CreateGroupShortcut(source);
                }

                return createGroupShortcutState;
            }
        }

        /// <summary>
        /// Add and Remove share every condition except IsLocalFavorite, so when the other checks
        /// pass exactly one of the two is visible.
        /// </summary>
        public static Client.Views.Controls.ActionState AddToLocalFavoritesState
        {
            get
            {
                if (addToLocalFavoritesState == null)
                {
                    addToLocalFavoritesState = new Client.Views.Controls.ActionState();
                    // Local favorites need at least one selected item, no root or child selection,
                    // the feature allowed and not disabled by data source settings, online mode,
                    // and private vault favorites support when in the private vault.
                    addToLocalFavoritesState.Visible = (source, states) => !FavoriteManager.IsLocalFavorite(states.ConnectionWithGroup) && !states.IsRootSelected && !states.IsChildSelected && states.CurrentConnectionsWithGroups.Length != 0 && FavoriteManager.AllowLocalFavorites && !ConnectionManager.DataSourceSettings.DisableLocalFavorites && !OfflineManager.IsOffline && states.CurrentConnectionSupported && AllowEnabledEvenOffline && (!PrivateConnectionManager.IsCurrent || ConnectionManager.DataSource.IsPrivateVaultFavoritesSupported);
                    addToLocalFavoritesState.Command = ActionManager.AddToLocalFavorite;
                }

                return addToLocalFavoritesState;
            }
        }

        public static Client.Views.Controls.ActionState RemoveFromLocalFavoritesState
        {
            get
            {
                if (removeFromLocalFavoritesState == null)
                {
                    removeFromLocalFavoritesState = new Client.Views.Controls.ActionState();
                    // Mirror of AddToLocalFavoritesState, shown only when the selection already is
                    // a local favorite.
                    removeFromLocalFavoritesState.Visible = (source, states) => FavoriteManager.IsLocalFavorite(states.ConnectionWithGroup) && !states.IsRootSelected && !states.IsChildSelected && states.CurrentConnectionsWithGroups.Length != 0 && FavoriteManager.AllowLocalFavorites && !ConnectionManager.DataSourceSettings.DisableLocalFavorites && !OfflineManager.IsOffline && states.CurrentConnectionSupported && AllowEnabledEvenOffline && (!PrivateConnectionManager.IsCurrent || ConnectionManager.DataSource.IsPrivateVaultFavoritesSupported);
                    removeFromLocalFavoritesState.Command = ActionManager.RemoveFromLocalFavorite;
                }

                return removeFromLocalFavoritesState;
            }
        }

        /// <summary>
        /// Visible only when the entry has at least one active temporary access request for the
        /// current user ID.
        /// </summary>
        public static Client.Views.Controls.ActionState RevokeTemporaryAccess
        {
            get
            {
                if (revokeTemporaryAccess == null)
                {
                    revokeTemporaryAccess = new Client.Views.Controls.ActionState();
                    revokeTemporaryAccess.Visible = (source, states) => states.Connection != null && TemporaryAccessManager.IsSupported && TemporaryAccessManager.GetActiveAccessRequests(states.Connection.ID, SecurityManager.UserInfoID).Length > 0;
                    revokeTemporaryAccess.Command = ActionManager.RevokeTemporaryAccess;
                }

                return revokeTemporaryAccess;
            }
        }

        /// <summary>
        /// Sets only a Visible rule: backup support plus one of the two listed backup connection
        /// types on the current data source.
        /// </summary>
        public static Client.Views.Controls.ActionState BackupState
        {
            get
            {
                if (backupState == null)
                {
                    backupState = new Client.Views.Controls.ActionState();
                    backupState.Visible = (source, states) => BackupManager.IsSupported && (Kernel.DataSourceService.DataSource.BackupConnectionType == BackupConnectionType.RDMOnline || Kernel.DataSourceService.DataSource.BackupConnectionType == BackupConnectionType.Enterprise);
                }

                return backupState;
            }
        }

        /// <summary>
        /// Visible only while RDMOManager is not logged in.
        /// </summary>
        public static Client.Views.Controls.ActionState BackupLoginState
        {
            get
            {
                if (backupLoginState == null)
                {
                    backupLoginState = new Client.Views.Controls.ActionState();
                    backupLoginState.Visible = (source, states) => !RDMOManager.IsLogged;
                    backupLoginState.Command = source =>
                    {
                        // Disables going offline from the login while it runs; the finally block
                        // restores the flag even if Login throws.
                        RDMOManager.DisableGoOfflineFromLucidLogin = true;
                        try
                        {
                            // Passes true when no account user name is stored (empty or
                            // whitespace), false otherwise.
                            var result = RDMOManager.Login(string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername));

                            if (result == false)
                            {
                                UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
                            }
                            else
                            {
                                // On success, the proxy's email replaces the stored user name only
                                // when it is non-empty, and then control states are refreshed so
                                // the backup items update.
                                var username = RDMOManager.WebProxy.Email;
                                
                                if (string.IsNullOrEmpty(username) == false)
                                {
                                    OptionManager.Options.RDMOUserName = username;
                                }

                                UIManager.FrmMain.SetControlStates();
                            }
                        }
                        finally
                        {
                            RDMOManager.DisableGoOfflineFromLucidLogin = false;
                        }
                    };
                }

                return backupLoginState;
            }
        }

        public static Client.Views.Controls.ActionState BackupLogoutState
        {
            get
            {
                if (backupLogoutState == null)
                {
                    backupLogoutState = new Client.Views.Controls.ActionState();
                    // Visible only while logged in; after logout the control states are refreshed
                    // so the login item reappears.
                    backupLogoutState.Visible = (source, states) => RDMOManager.IsLogged;
                    backupLogoutState.Command = source =>
                    {
                        RDMOManager.Logout(true);
                        UIManager.FrmMain.SetControlStates();
                    };
                }

                return backupLogoutState;
            }
        }

        /// <summary>
        /// No gating here; the command opens the backup subscription view.
        /// </summary>
        public static Client.Views.Controls.ActionState BackupViewSubscriptionState
        {
            get
            {
                if (backupViewSubscriptionState == null)
                {
                    backupViewSubscriptionState = new Client.Views.Controls.ActionState();
                    backupViewSubscriptionState.Command = source => ActionManager.ViewBackupSubscription();
                }

                return backupViewSubscriptionState;
            }
        }

        /// <summary>
        /// Backup execution, history and restore share one visibility rule: logged in, backup not
        /// expired, online account not disabled by policy.
        /// </summary>
        public static Client.Views.Controls.ActionState BackupExecuteState
        {
            get
            {
                if (backupExecuteState == null)
                {
                    backupExecuteState = new Client.Views.Controls.ActionState();
                    backupExecuteState.Visible = (source, states) => RDMOManager.IsLogged && !BackupManager.IsExpired && !PolicyManager.Policy.DisableOnlineAccount;
                    backupExecuteState.Command = source => ActionManager.ExecuteBackup();
                }

                return backupExecuteState;
            }
        }

        /// <summary>
        /// Opens backup history in Manage mode under the shared backup visibility rule.
        /// </summary>
        public static Client.Views.Controls.ActionState BackupViewHistoryState
        {
            get
            {
                if (backupViewHistoryState == null)
                {
                    backupViewHistoryState = new Client.Views.Controls.ActionState();
                    backupViewHistoryState.Visible = (source, states) => RDMOManager.IsLogged && !BackupManager.IsExpired && !PolicyManager.Policy.DisableOnlineAccount;
                    backupViewHistoryState.Command = source => ActionManager.ShowBackupHistory(Client.Windows.RDMOBackupHistoryWindow.BackupHistoryMode.Manage);
                }

                return backupViewHistoryState;
            }
        }

        /// <summary>
        /// Opens the restore wizard under the shared backup visibility rule.
        /// </summary>
        public static Client.Views.Controls.ActionState BackupRestoreState
        {
            get
            {
                if (backupRestoreState == null)
                {
                    backupRestoreState = new Client.Views.Controls.ActionState();
                    backupRestoreState.Visible = (source, states) => RDMOManager.IsLogged && !BackupManager.IsExpired && !PolicyManager.Policy.DisableOnlineAccount;
                    backupRestoreState.Command = source => ActionManager.ShowBackupRestoreWizard();
                }

                return backupRestoreState;
            }
        }

        /// <summary>
        /// Check-in shows when something is checked out and it is either the current user's
        /// check-out or the user can force it on exactly one non-group entry.
        /// </summary>
        public static Client.Views.Controls.ActionState CheckInState
        {
            get
            {
                if (checkInState == null)
                {
                    checkInState = new Client.Views.Controls.ActionState();
                    // For example, a single entry checked out by someone else is shown to a user
                    // with the force right but hidden for the same entry inside a two-item
                    // selection.
                    checkInState.Visible = (source, states) => !states.IsRootSelected && SupportCheckOut(states) && states.ContainsCheckedOut && (states.ContainsCurrentUserCheckOut || (SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.CheckInOutForceRight) && states.CurrentConnections.Length == 1 && !states.IsGroupSelected));
                    // Enabled for the user's own check-out or with the force right, and only under
                    // AllowEnabled, so never offline.
                    checkInState.Enabled = (source, states) => (states.ContainsCurrentUserCheckOut || SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.CheckInOutForceRight)) && AllowEnabled;
                    checkInState.Command = ActionManager.CheckIn;
                }

                return checkInState;
            }
        }

        /// <summary>
        /// Check-out shows when nothing is checked out, or for a multi-entry or group selection
        /// that holds no check-out by the current user; a check-out-ready entry and manual child
        /// check-out must also be present.
        /// </summary>
        public static Client.Views.Controls.ActionState CheckOutState
        {
            get
            {
                if (checkOutState == null)
                {
                    checkOutState = new Client.Views.Controls.ActionState();
                    // For example, two entries with one checked out by another user keep the item
                    // visible; if one of them is the current user's check-out, it is hidden.
                    checkOutState.Visible = (source, states) => !states.IsRootSelected && SupportCheckOut(states) && (!states.ContainsCheckedOut || ((states.CurrentConnections.Length > 1 || states.IsGroupSelected) && !states.ContainsCurrentUserCheckOut)) && states.ContainsCheckOutReadyEntry && states.CanCheckOutChildConnectionManually;
                    checkOutState.Enabled = (source, states) => AllowEnabled;
                    checkOutState.Command = ActionManager.CheckOut;
                }

                return checkOutState;
            }
        }

    #endregion

    #region Private Members

        /// <summary>
        /// Full-readiness gate: ready, not limited, repository unlocked; it differs from
        /// AllowEnabledEvenOffline only in using IsReady instead of IsReadyOrOffline.
        /// </summary>
        private static bool AllowEnabled
        {
            get
            {
                return IsReady && IsNotLimitedMode && !RepositoryManager.IsLocked;
            }
        }

        /// <summary>
        /// Gate for actions still usable offline; most edit and copy actions use it.
        /// </summary>
        private static bool AllowEnabledEvenOffline
        {
            get
            {
                return IsReadyOrOffline && IsNotLimitedMode && !RepositoryManager.IsLocked;
            }
        }

        /// <summary>
        /// Registration and connection manager must be ready, and a repository other than the
        /// "none" repository must be current unless the private vault is current.
        /// </summary>
        private static bool IsReady
        {
            get
            {
                return RegistrationManager.IsReady && ConnectionManager.IsReady && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);
            }
        }

        /// <summary>
        /// Same as IsReady but accepts ConnectionManager.IsReadyOrOffline, so an offline cache
        /// passes.
        /// </summary>
        private static bool IsReadyOrOffline
        {
            get
            {
                return RegistrationManager.IsReady && ConnectionManager.IsReadyOrOffline && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);
            }
        }

        private static bool IsNotLimitedMode
        {
            get
            {
                return !RegistrationManager.IsLimitedMode;
            }
        }

        private static bool LicenseNotExpired
        {
            get
            {
                return !RegistrationManager.SubscriptionExpired;
            }
        }

        /// <summary>
        /// Requires a non-root, non-child, non-group selection with a connection or group
        /// connection, edit and add rights, and root-level shortcut permission; the data source
        /// setting then gives the final answer.
        /// </summary>
        private static bool CanCreateGroupShortcut(ConnectionControlStates states, IConnectionSource source)
        {
            // The null-conditional on source lets a missing source fall back to the
            // CurrentConnections length check alone.
            if (!states.IsRootSelected && (states.CurrentConnections.Length != 0 || source?.CurrentGroupConnection != null) && states.CanEdit && states.CanAdd && !states.IsChildSelected && !states.IsGroupSelected && RootConnectionManager.IsShortcutAllowed)
                return ConnectionManager.DataSourceSettings.AllowShortcuts;

            return false;
        }

        /// <summary>
        /// Execute-rights check on the current connection, used by CanOpen.
        /// </summary>
        private static bool CanExecute(ConnectionControlStates states)
        {
            return SecurityRoleManager.CanExecute(states.CurrentConnection);
        }

        /// <summary>
        /// Export needs a ready connection manager, a non-empty selection, the export right or the
        /// private vault, and a real repository unless in the private vault.
        /// </summary>
        private static bool CanExport(ConnectionControlStates states)
        {
            return ConnectionManager.IsReady && !states.CurrentConnectionsWithGroups.IsNullOrEmpty() && (SecurityManager.CanExport || PrivateConnectionManager.IsCurrent) && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);
        }

        /// <summary>
        /// In the private vault every selection passes; otherwise every selected item needs both
        /// view-password and edit rights.
        /// </summary>
        private static bool CanExportSelectedEntry(ConnectionControlStates states)
        {
            // All returns true on an empty sequence, but every caller pairs this with CanExport,
            // which rejects an empty selection.
            return PrivateConnectionManager.IsCurrent || (states.CurrentConnectionsWithGroups.All(SecurityManager.CanViewPassword) && states.CurrentConnectionsWithGroups.All(SecurityManager.EnableEdit));
        }

        /// <summary>
        /// Returns false unless the entry supports opening; then administrators, users with execute
        /// rights that check-out allows, and users without execute rights but with temporary access
        /// all fall through to AllowEnabledEvenOffline.
        /// </summary>
        private static bool CanOpen(ConnectionControlStates states)
        {
            if (states.SupportOpen)
            {
                // For example, a user without execute rights opens the entry only if temporary
                // access is supported and allowed for it; a document needs only its required
                // check-out fulfilled.
                if (SecurityManager.IsAdministrator
                    || CanExecute(states) && (IsActionAllowedByCheckOut(states) || IsDocumentActionAllowedByCheckOut(states))
                    || !CanExecute(states) && (TemporaryAccessManager.IsSupported && TemporaryAccessManager.IsTemporaryAccessAllowed(states.CurrentConnection)))
                    return AllowEnabledEvenOffline;
            }

            return false;
        }

        /// <summary>
        /// Root is always allowed; otherwise nothing may be checked out by another user unless a
        /// group is selected, and any required check-out must be fulfilled.
        /// </summary>
        private static bool IsActionAllowedByCheckOut(ConnectionControlStates states)
        {
            if (states.IsRootSelected)
                return true;

            return (!states.ContainsCheckedOutByOtherUser || states.IsGroupSelected) && states.IsRequiredCheckOutFulfilled;
        }

        /// <summary>
        /// Online always passes; offline passes only when the entry allows offline use.
        /// </summary>
        private static bool IsActionAllowedInOfflineMode(ConnectionControlStates states)
        {
            return (states.IsAllowOffline && OfflineManager.IsOffline) || !OfflineManager.IsOffline;
        }

        /// <summary>
        /// Document-only alternative to the check-out rule: ignores other users' check-outs and
        /// needs only the required check-out fulfilled.
        /// </summary>
        private static bool IsDocumentActionAllowedByCheckOut(ConnectionControlStates states)
        {
            return states.IsDocument && states.IsRequiredCheckOutFulfilled;
        }

        /// <summary>
        /// True only for credential entries whose credential type is OTP; null credentials compare
        /// unequal and give false.
        /// </summary>
        private static bool IsOTPCredentialConnection(ConnectionControlStates states)
        {
            if (states.HasConnection && states.Connection.ConnectionType == ConnectionType.Credential)
            {
                return states.Connection.Credentials?.CredentialType == CredentialResolverConnectionType.OTP;
            }
            return false;
        }

        /// <summary>
        /// Document types treated as editable in place: Markdown, XML, plain text and HTML; it
        /// dereferences CurrentConnection.Document without null checks.
        /// </summary>
        private static bool IsDocumentEditor(ConnectionControlStates states)
        {
            return states.CurrentConnection.Document.DocumentType == DocumentConnectionType.Markdown
                || states.CurrentConnection.Document.DocumentType == DocumentConnectionType.XML
                || states.CurrentConnection.Document.DocumentType == DocumentConnectionType.PlainText
                || states.CurrentConnection.Document.DocumentType == DocumentConnectionType.HTML;
        }

        /// <summary>
        /// Open is offered for these documents only when they are not read-only.
        /// </summary>
        private static bool IsDocumentEditorReady(ConnectionControlStates states)
        {
            return !states.CurrentConnection.Document.ReadOnly && IsDocumentEditor(states);
        }

        /// <summary>
        /// Same test as NavigateToConnection's visibility; PropertiesState uses it to hide
        /// Properties for shortcuts.
        /// </summary>
        private static bool IsShortcutType(ConnectionControlStates states)
        {
            return !states.IsGroupSelected && states.IsSingle && states.CurrentConnection != null && states.CurrentConnection.ConnectionType == ConnectionType.Shortcut;
        }

        /// <summary>
        /// With no source, the answer is whether the main form currently has a tree source;
        /// otherwise the source must implement ITreeConnectionSource.
        /// </summary>
        private static bool IsTreeSource(IConnectionSource source)
        {
            if (source == null)
                return UIManager.FrmMain.TreeSource != null;

            return source is ITreeConnectionSource;
        }

        /// <summary>
        /// Check-out actions need full readiness, check-out support from ConnectionStateManager, a
        /// connection that can be checked out, and online mode.
        /// </summary>
        private static bool SupportCheckOut(ConnectionControlStates states)
        {
            return AllowEnabled && ConnectionStateManager.IsSupported && states.HasConnection && states.CanCheckOut && !OfflineManager.IsOffline;
        }

        /// <summary>
        /// True when the data source exists, exposes Security, supports it, and the client is
        /// online.
        /// </summary>
        private static bool SupportSecurity(ConnectionControlStates states)
        {
            return ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported && !OfflineManager.IsOffline;
        }

        /// <summary>
        /// Adds user support to SupportSecurity; ChangePasswordState's visibility relies on it.
        /// </summary>
        private static bool SupportUsers(ConnectionControlStates states)
        {
            return SupportSecurity(states) && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsUserSupported;
        }

        private static bool SupportSecurityGroup(ConnectionControlStates states)
        {
            return SupportSecurity(states) && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSecurityGroupSupported && AllowEnabled && ConnectionManager.DataSourceSettings.UseLegacySecurity;
        }

        private static bool SupportRoles(ConnectionControlStates states)
        {
            return SupportSecurity(states) && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsRoleSupported;
        }

        private static bool SupportRepository(ConnectionControlStates states)
        {
            return SupportSecurity(states) && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && DataSourceManager.IsReadyOrOffline && ConnectionManager.DataSource.Security.IsRepositorySupported;
        }

    #endregion
    }
}

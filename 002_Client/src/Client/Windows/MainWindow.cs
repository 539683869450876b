using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Menus;
using Client.Views.Controls;
using Client.Views.Embedded;
using Client.Windows.Login;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using ActionButton = Client.Views.Controls.ActionButton;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    /// <summary>
    /// The program's main window: the entries of the open data source in a tree by group, the dashboard of the
    /// selected entry or group beside it, and a menu bar of the actions of ActionStateManager.
    /// </summary>
    public class MainWindow : Window, ILinuxMainForm, ITreeConnectionSource
    {
        #region Members
        [Builder.Object]
        readonly MenuItem mnuAbout;

        [Builder.Object]
        readonly MenuItem mnuAddCredential;

        [Builder.Object]
        readonly MenuItem mnuAddDataEntry;

        [Builder.Object]
        readonly MenuItem mnuAddDocument;

        [Builder.Object]
        readonly MenuItem mnuAddEntry;

        [Builder.Object]
        readonly MenuItem mnuAddGroup;

        [Builder.Object]
        readonly MenuItem mnuCollapseAll;

        [Builder.Object]
        readonly MenuItem mnuDelete;

        [Builder.Object]
        readonly MenuItem mnuEdit;

        [Builder.Object]
        readonly MenuItem mnuExit;

        [Builder.Object]
        readonly MenuItem mnuExpandAll;

        [Builder.Object]
        readonly MenuItem mnuLock;

        [Builder.Object]
        readonly MenuItem mnuPasswordGenerator;

        [Builder.Object]
        readonly MenuItem mnuRefresh;

        [Builder.Object]
        readonly MenuBar mnuMain;

        [Builder.Object]
        readonly Paned panMain;

        [Builder.Object]
        readonly Box boxDashboard;

        [Builder.Object]
        readonly Entry txtFilter;

        [Builder.Object]
        readonly Notebook nbSessions;

        [Builder.Object]
        readonly TreeView tvConnections;

        private readonly List<ActionButton> actionButtons = new List<ActionButton>();
        private readonly EmbeddedDashboardView dashboard = new EmbeddedDashboardView();
        private readonly CellRendererText nameRenderer = new CellRendererText();
        private readonly TreeStore store = new TreeStore(typeof(string), typeof(Connection), typeof(string));
        private bool setControlStatesEnabled = true;
        private ApplicationLoginWindow loginWindow;
        #endregion

        #region Constructors
        public MainWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private MainWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.tvConnections.Model = this.store;
            this.tvConnections.AppendColumn(string.Empty, this.nameRenderer, "text", 0);
            this.nameRenderer.Edited += this.OnNameEdited;
            this.nameRenderer.EditingCanceled += (sender, args) => this.nameRenderer.Editable = false;
            this.tvConnections.Selection.Changed += (sender, args) => this.RefreshDashboard();
            this.tvConnections.ButtonPressEvent += this.OnTreeButtonPress;
            this.tvConnections.RowActivated += this.OnTreeRowActivated;
            this.Shown += (sender, args) => this.SetControlStates();
            this.boxDashboard.PackStart(this.dashboard, true, true, 0);
            if (OptionManager.OptionExtension.MainWindowWidth > 0 && OptionManager.OptionExtension.MainWindowHeight > 0)
            {
                this.SetDefaultSize(OptionManager.OptionExtension.MainWindowWidth, OptionManager.OptionExtension.MainWindowHeight);
            }

            this.Bind(this.mnuLock, ActionStateManager.LockApplicationState);
            this.Bind(this.mnuRefresh, ActionStateManager.RefreshState);
            this.Bind(this.mnuExit, ActionStateManager.ExitState);
            this.Bind(this.mnuAddEntry, ActionStateManager.AddEntryState);
            this.Bind(this.mnuAddGroup, ActionStateManager.AddGroupState);
            this.Bind(this.mnuAddCredential, ActionStateManager.AddCredentialState);
            this.Bind(this.mnuAddDocument, ActionStateManager.AddDocumentEntryState);
            this.Bind(this.mnuAddDataEntry, ActionStateManager.AddDataEntryState);
            this.Bind(this.mnuEdit, ActionStateManager.EditConnectionState);
            this.Bind(this.mnuDelete, ActionStateManager.DeleteConnectionState);
            this.Bind(this.mnuExpandAll, ActionStateManager.ExpandAllState);
            this.Bind(this.mnuCollapseAll, ActionStateManager.CollapseAllState);
            this.Bind(this.mnuPasswordGenerator, ActionStateManager.PasswordGeneratorState);
            this.Bind(this.mnuAbout, ActionStateManager.AboutState);

            this.Bind(builder, "mnuDataSources", ActionStateManager.DataSourcesState);
            this.Bind(builder, "mnuGoOffline", ActionStateManager.GoOfflineState);
            this.Bind(builder, "mnuGoOnline", ActionStateManager.GoOnlineState);
            this.Bind(builder, "mnuMyAccountSettings", ActionStateManager.MyAccountInfoState);
            this.Bind(builder, "mnuMyPersonalCredentials", ActionStateManager.MyPersonalCredentialsState);
            this.Bind(builder, "mnuDaldevelPasswordHub", ActionStateManager.DaldevelPasswordHubState);
            this.Bind(builder, "mnuAzureKeyVaultMyAccountSettings", ActionStateManager.AzureKeyVaultMyAccountSettingsState);
            this.Bind(builder, "mnuBitwardenMyAccountSettings", ActionStateManager.BitwardenMyAccountSettingsState);
            this.Bind(builder, "mnuDashlaneMyAccountSettings", ActionStateManager.DashlaneMyAccountSettingsState);
            this.Bind(builder, "mnuGoogleDriveMyAccountSettings", ActionStateManager.GoogleDriveMyAccountSettingsState);
            this.Bind(builder, "mnuKasperskyMyAccountSettings", ActionStateManager.KasperskyMyAccountSettingsState);
            this.Bind(builder, "mnuKeeperMyAccountSettings", ActionStateManager.KeeperMyAccountSettingsState);
            this.Bind(builder, "mnuOnePasswordMyAccountSettings", ActionStateManager.OnePasswordMyAccountSettingsState);
            this.Bind(builder, "mnuPasswordStateMyAccountSettings", ActionStateManager.PasswordStateMyAccountSettingsState);
            this.Bind(builder, "mnuPleasantPasswordMyAccountSettings", ActionStateManager.PleasantPasswordMyAccountSettingsState);
            this.Bind(builder, "mnuPMProMyAccountSettings", ActionStateManager.PMProMyAccountSettingsState);
            this.Bind(builder, "mnuSecretServerMyAccountSettings", ActionStateManager.SecretServerMyAccountSettingsState);
            this.Bind(builder, "mnuSolroTiarkMyAccountSettings", ActionStateManager.SolroTiarkMyAccountSettingsState);
            this.Bind(builder, "mnuSolroTiarkAimMyAccountSettings", ActionStateManager.SolroTiarkAimMyAccountSettingsState);
            this.Bind(builder, "mnuSOLROTIAMyAccountSettings", ActionStateManager.SOLROTIAMyAccountSettingsState);
            this.Bind(builder, "mnuTeamPassMyAccountSettings", ActionStateManager.TeamPassMyAccountSettingsState);
            this.Bind(builder, "mnuImport", ActionStateManager.ImportState);
            this.Bind(builder, "mnuImportConnection", ActionStateManager.ImportConnectionState);
            this.Bind(builder, "mnuImportRDP", ActionStateManager.ImportRDPState);
            this.Bind(builder, "mnuExport", ActionStateManager.ExportState);
            this.Bind(builder, "mnuExportAll", ActionStateManager.ExportAllConnectionsState);
            this.Bind(builder, "mnuExportAllXml", ActionStateManager.ExportAllConnectionsXmlState);
            this.Bind(builder, "mnuBackup", ActionStateManager.BackupState);
            this.Bind(builder, "mnuBackupLogin", ActionStateManager.BackupLoginState);
            this.Bind(builder, "mnuBackupLogout", ActionStateManager.BackupLogoutState);
            this.Bind(builder, "mnuBackupViewSubscription", ActionStateManager.BackupViewSubscriptionState);
            this.Bind(builder, "mnuBackupExecute", ActionStateManager.BackupExecuteState);
            this.Bind(builder, "mnuBackupViewHistory", ActionStateManager.BackupViewHistoryState);
            this.Bind(builder, "mnuBackupRestore", ActionStateManager.BackupRestoreState);
            this.Bind(builder, "mnuClipboardUrl", ActionStateManager.ClipboardUrlState);
            this.Bind(builder, "mnuAllConnections", ActionStateManager.AllConnectionState);
            this.Bind(builder, "mnuFavoriteConnections", ActionStateManager.FavoriteConnectionState);
            this.Bind(builder, "mnuOpenedConnections", ActionStateManager.OpenedConnectionState);
            this.Bind(builder, "mnuPersonalConnections", ActionStateManager.PersonalConnectionState);
            this.Bind(builder, "mnuResetLayout", ActionStateManager.ResetLayoutState);
            this.Bind(builder, "mnuOptions", ActionStateManager.OptionsState);
            this.Bind(builder, "mnuQuickConnect", ActionStateManager.ShowQuickConnectState);
            this.Bind(builder, "mnuReports", ActionStateManager.ReportsState);
            this.Bind(builder, "mnuViewLog", ActionStateManager.ViewLogState);
            this.Bind(builder, "mnuUsers", ActionStateManager.UsersState);
            this.Bind(builder, "mnuUserGroups", ActionStateManager.UserGroupsState);
            this.Bind(builder, "mnuSecurityGroups", ActionStateManager.SecurityGroupsState);
            this.Bind(builder, "mnuLicenses", ActionStateManager.LicensesState);
            this.Bind(builder, "mnuDatabasePermissions", ActionStateManager.DatabasePermissionsState);
            this.Bind(builder, "mnuChangePassword", ActionStateManager.ChangePasswordState);
            this.Bind(builder, "mnuChangeMasterKey", ActionStateManager.ChangeMasterKeyState);
            this.Bind(builder, "mnuHelpOnline", ActionStateManager.HelpOnlineState);
            this.Bind(builder, "mnuForum", ActionStateManager.ForumState);
            this.Bind(builder, "mnuHomePage", ActionStateManager.HomePageState);
            this.Bind(builder, "mnuEmailSupport", ActionStateManager.EmailSupportState);
            this.Bind(builder, "mnuCheckVersion", ActionStateManager.CheckVersionState);
            this.Bind(builder, "mnuRegisterVersion", ActionStateManager.RegisterVersionState);
        }
        #endregion

        #region Properties
        public Connection CurrentConnectionWithGroup
        {
            get
            {
                if (!this.tvConnections.Selection.GetSelected(out var iter))
                {
                    return null;
                }

                return this.store.GetValue(iter, 1) as Connection ?? ConnectionManager.CreateVirtualGroupConnection(this.store.GetValue(iter, 2) as string);
            }
        }

        public Connection CurrentConnection => this.tvConnections.Selection.GetSelected(out var iter) ? this.store.GetValue(iter, 1) as Connection : null;

        public Connection[] CurrentConnections => this.CurrentConnection == null ? new Connection[0] : new[] { this.CurrentConnection };

        public Connection[] CurrentConnectionsWithGroups => this.CurrentConnectionWithGroup == null ? new Connection[0] : new[] { this.CurrentConnectionWithGroup };

        public string CurrentGroup => this.tvConnections.Selection.GetSelected(out var iter) ? this.store.GetValue(iter, 2) as string : null;

        public Connection CurrentGroupConnection => this.IsGroupSelected ? this.CurrentConnectionWithGroup : null;

        public bool IsGroupSelected => this.tvConnections.Selection.GetSelected(out var iter) && !(this.store.GetValue(iter, 1) is Connection connection && connection.ConnectionType != ConnectionType.Group);

        public string Filter { get; set; }

        public bool IsConnectionRootSelected => this.tvConnections.Selection.GetSelected(out var iter) && this.store.GetPath(iter).Depth == 1;

        public ITreeConnectionSource TreeSource => this;

        /// <summary>
        /// The tabs of the window: the dashboard first, then the sessions opened embedded (EmbeddedViewManager).
        /// </summary>
        public Notebook SessionTabs => this.nbSessions;
        #endregion

        #region Methods
        public void ApplyFilter()
        {
            this.Filter = this.txtFilter.Text;
            this.RefreshView(true);
        }

        public void CollapseAll()
        {
            this.tvConnections.CollapseAll();
            this.tvConnections.ExpandRow(TreePath.NewFirst(), false);
        }

        public void DisableSetControlStates()
        {
            this.setControlStatesEnabled = false;
        }

        public void EnableSetControlStates(bool shouldSetControlStates)
        {
            this.setControlStatesEnabled = true;
            if (shouldSetControlStates)
            {
                this.SetControlStates();
            }
        }

        public void ExpandAll()
        {
            this.tvConnections.ExpandAll();
        }

        public Gdk.Window GetMainWindow()
        {
            return this.Window;
        }

        public void LoadAllConnectionView(bool refresh)
        {
            if (refresh || !EngineCurrencyManager.DataSourceEngine.IsLoaded)
            {
                ConnectionManager.LoadConnections(ConnectionManager.DataSource);
            }

            this.RefreshView(false);
        }

        /// <summary>
        /// Hides the entries and disables the menus until Unlock's login window unlocks the application.
        /// </summary>
        public void Lock()
        {
            this.mnuMain.Sensitive = false;
            this.panMain.Visible = false;
        }

        public void RefreshDashboard()
        {
            this.dashboard.RefreshDashboard(this);
            this.SetControlStates();
        }

        public void RefreshDataSources()
        {
            this.Title = $"{ConnectionManager.DataSource?.Name} - {ApplicationManager.ApplicationName}";
            this.LoadAllConnectionView(true);
        }

        public void RefreshRepositories()
        {
            this.RefreshView(true);
        }

        /// <summary>
        /// Fills the tree with what the view mode (UIManager.ViewMode) shows: the data source at the root, the groups by path,
        /// each entry under its main group. The data source's root entry is the root row, not an entry of its own.
        /// </summary>
        public void RefreshView(bool keepSelection)
        {
            var selected = keepSelection ? this.CurrentConnectionWithGroup : null;
            this.store.Clear();

            var root = this.store.AppendValues(ConnectionManager.DataSource?.Name ?? string.Empty, null, null);
            var groups = new Dictionary<string, TreeIter>(StringComparer.OrdinalIgnoreCase);
            var connections = this.ViewModeConnections()
                .Where(c => c.ConnectionType != ConnectionType.Root && !c.SharedTemplate && (string.IsNullOrEmpty(this.Filter) || c.ConnectionType == ConnectionType.Group || (c.Name ?? string.Empty).IndexOf(this.Filter, StringComparison.CurrentCultureIgnoreCase) >= 0))
                .ToArray();

            TreeIter GroupNode(string path)
            {
                if (string.IsNullOrEmpty(path))
                {
                    return root;
                }

                if (!groups.TryGetValue(path, out var node))
                {
                    var separator = path.LastIndexOf('\\');
                    var parent = GroupNode(separator < 0 ? null : path.Substring(0, separator));
                    var group = connections.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && string.Equals(c.GroupMain, path, StringComparison.OrdinalIgnoreCase));
                    node = this.store.AppendValues(parent, path.Substring(separator + 1), group, path);
                    groups[path] = node;
                }

                return node;
            }

            foreach (var connection in connections)
            {
                if (connection.ConnectionType == ConnectionType.Group)
                {
                    GroupNode(connection.GroupMain);
                }
                else
                {
                    this.AppendWithChildren(GroupNode(connection.GroupMain), connection);
                }
            }

            this.tvConnections.ExpandRow(this.store.GetPath(root), false);
            if (selected != null)
            {
                this.SelectConnection(selected);
            }

            this.RefreshDashboard();
        }

        /// <summary>
        /// An entry's row, with its sub-entries (kept in its record) under it.
        /// </summary>
        private void AppendWithChildren(TreeIter parent, Connection connection)
        {
            var node = this.store.AppendValues(parent, connection.Name, connection, connection.GroupMain);
            foreach (var child in connection.ChildrenSorted)
            {
                this.AppendWithChildren(node, child);
            }
        }

        public void RefreshViewChangeRepository(bool changingRepository)
        {
            this.RefreshView(!changingRepository);
        }

        public void ReinitializeWindow()
        {
            this.RefreshDataSources();
        }

        public void SaveLayout()
        {
            this.GetSize(out var width, out var height);
            OptionManager.OptionExtension.MainWindowWidth = width;
            OptionManager.OptionExtension.MainWindowHeight = height;
        }

        public void SaveTreeState()
        {
            var expanded = new List<string>();
            this.tvConnections.MapExpandedRows((view, path) =>
            {
                if (this.store.GetIter(out var iter, path) && this.store.GetValue(iter, 2) is string group)
                {
                    expanded.Add(group);
                }
            });
            OptionManager.OptionExtension.ExpandedGroups = expanded.ToArray();
        }

        /// <summary>
        /// Starts editing the name of the selected entry or folder in the tree; OnNameEdited saves the name typed in.
        /// </summary>
        public void BeginRename()
        {
            if (this.CurrentConnectionWithGroup != null && this.tvConnections.Selection.GetSelected(out var iter))
            {
                this.nameRenderer.Editable = true;
                this.tvConnections.SetCursor(this.store.GetPath(iter), this.tvConnections.Columns[0], true);
            }
        }

        public void NotifyCurrentConnectionListChanged()
        {
            this.SetControlStates();
        }

        public void SelectConnection(Connection connection)
        {
            this.SelectNode((c, group) => c != null && c.ID == connection.ID);
        }

        public void SelectGroup(string group, ConnectionRootType rootType)
        {
            this.SelectNode((c, path) => string.Equals(path, group, StringComparison.OrdinalIgnoreCase));
        }

        public void SetControlStates()
        {
            if (!this.setControlStatesEnabled)
            {
                return;
            }

            var states = new ConnectionControlStates(this);
            this.actionButtons.ForEach(button => button.SetControlState(this, states));
            this.dashboard.SetControlStates();
        }

        /// <summary>
        /// Asks for the unlock through the application login window, which can't be closed but by its Unlock or its Cancel
        /// (quit): the window stays locked (false) until the login unlocks LockService, then shows the entries again.
        /// </summary>
        public bool Unlock()
        {
            if (!LockService.IsLocked)
            {
                this.ShowUnlocked();
                return true;
            }

            if (this.loginWindow == null)
            {
                this.loginWindow = new ApplicationLoginWindow(this.ShowUnlocked) { TransientFor = this };
                this.loginWindow.DeleteEvent += (sender, args) => args.RetVal = true;
            }

            this.loginWindow.Show();
            this.loginWindow.Present();
            return false;
        }

        private void Bind(MenuItem item, ActionState state)
        {
            this.actionButtons.Add(new ActionButton(item) { ActionState = state });
        }

        private void Bind(Builder builder, string name, ActionState state)
        {
            this.Bind((MenuItem)builder.GetObject(name), state);
        }

        private void OnMenuOpened(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void ShowUnlocked()
        {
            this.loginWindow?.Destroy();
            this.loginWindow = null;
            this.mnuMain.Sensitive = true;
            this.panMain.Visible = true;
        }

        private void OnFilterChanged(object sender, EventArgs args)
        {
            this.ApplyFilter();
        }

        /// <summary>
        /// Saves the new name of an entry to the data source; a folder is renamed with everything in it (ActionManager.RenameGroup).
        /// </summary>
        private void OnNameEdited(object sender, EditedArgs args)
        {
            this.nameRenderer.Editable = false;
            var connection = this.CurrentConnectionWithGroup;
            if (connection == null || string.IsNullOrWhiteSpace(args.NewText) || !this.store.GetIterFromString(out var iter, args.Path) || args.NewText == (string)this.store.GetValue(iter, 0))
            {
                return;
            }

            if (this.IsGroupSelected)
            {
                var oldGroup = this.CurrentGroup;
                var parent = GroupConnectionTypeManager.GetParentGroup(oldGroup);
                var newGroup = string.IsNullOrEmpty(parent) ? args.NewText : parent + "\\" + args.NewText;
                connection.Name = args.NewText;
                ActionManager.RenameGroup(oldGroup, newGroup, Guid.Empty);
                this.LoadAllConnectionView(true);
                this.SelectGroup(newGroup, ConnectionRootType.None);
                return;
            }

            var before = connection.Clone(true);
            connection.Name = args.NewText;
            ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, before, ConnectionDataSourceDestination.Default);
            this.RefreshView(true);
        }

        private void OnMainWindowDeleteEvent(object sender, DeleteEventArgs args)
        {
            this.SaveLayout();
            this.SaveTreeState();
            OptionManager.SaveOptionExtension();
            Application.Quit();
        }

        [GLib.ConnectBefore]
        private void OnTreeButtonPress(object sender, ButtonPressEventArgs args)
        {
            if (args.Event.Button == 3)
            {
                if (this.tvConnections.GetPathAtPos((int)args.Event.X, (int)args.Event.Y, out var path))
                {
                    this.tvConnections.Selection.SelectPath(path);
                }

                new SessionMenu(this).Popup();
                args.RetVal = true;
            }
        }

        /// <summary>
        /// A double click (or Enter) on an entry opens it as the dashboard's Open Session does; on a folder it opens or closes the folder.
        /// </summary>
        private void OnTreeRowActivated(object sender, RowActivatedArgs args)
        {
            if (this.IsGroupSelected)
            {
                if (!this.tvConnections.CollapseRow(args.Path))
                {
                    this.tvConnections.ExpandRow(args.Path, false);
                }

                return;
            }

            var states = new ConnectionControlStates(this);
            if (ActionStateManager.OpenSessionState.Visible(this, states) && ActionStateManager.OpenSessionState.Enabled(this, states))
            {
                ActionManager.OpenConnections(OpenConnectionMode.Normal, this);
            }
        }

        /// <summary>
        /// The entries of the view mode: all of them, the local favourites, the opened ones, or those of the private vault;
        /// the actions read which of them the tree shows from the services' IsCurrent.
        /// </summary>
        private IEnumerable<Connection> ViewModeConnections()
        {
            var mode = UIManager.ViewMode;
            FavoriteService.IsCurrent = mode == ViewMode.Favorites;
            OpenedConnectionManager.IsCurrent = mode == ViewMode.Opened;
            MRUConnectionService.IsCurrent = mode == ViewMode.Recent;
            PrivateConnectionService.IsCurrent = mode == ViewMode.Private;

            var connections = EngineCurrencyManager.DataSourceEngine.Connections;
            switch (mode)
            {
                case ViewMode.Favorites:
                    return connections.Where(FavoriteManager.IsLocalFavorite);
                case ViewMode.Opened:
                    return connections.Where(c => c.ConnectionType != ConnectionType.Group && OpenedConnectionManager.IsOpened(c, false));
                case ViewMode.Private:
                    return PrivateConnectionManager.Connections;
                default:
                    return connections;
            }
        }

        private void SelectNode(Func<Connection, string, bool> match)
        {
            this.store.Foreach((model, path, iter) =>
            {
                if (!match(model.GetValue(iter, 1) as Connection, model.GetValue(iter, 2) as string))
                {
                    return false;
                }

                this.tvConnections.ExpandToPath(path);
                this.tvConnections.Selection.SelectIter(iter);
                return true;
            });
        }
        #endregion
    }
}

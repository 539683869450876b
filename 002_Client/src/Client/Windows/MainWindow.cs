using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Menus;
using Client.Views.Controls;
using Client.Views.Embedded;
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

        public void Lock()
        {
            this.tvConnections.Sensitive = false;
            this.boxDashboard.Visible = false;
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
        /// Fills the tree from the engine: the data source at the root, the groups by path, each entry under its main group.
        /// </summary>
        public void RefreshView(bool keepSelection)
        {
            var selected = keepSelection ? this.CurrentConnectionWithGroup : null;
            this.store.Clear();

            var root = this.store.AppendValues(ConnectionManager.DataSource?.Name ?? string.Empty, null, null);
            var groups = new Dictionary<string, TreeIter>(StringComparer.OrdinalIgnoreCase);
            var connections = EngineCurrencyManager.DataSourceEngine.Connections
                .Where(c => !c.SharedTemplate && (string.IsNullOrEmpty(this.Filter) || c.ConnectionType == ConnectionType.Group || (c.Name ?? string.Empty).IndexOf(this.Filter, StringComparison.CurrentCultureIgnoreCase) >= 0))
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
                    this.store.AppendValues(GroupNode(connection.GroupMain), connection.Name, connection, connection.GroupMain);
                }
            }

            this.tvConnections.ExpandRow(this.store.GetPath(root), false);
            if (selected != null)
            {
                this.SelectConnection(selected);
            }

            this.RefreshDashboard();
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

        public bool Unlock()
        {
            this.tvConnections.Sensitive = true;
            this.boxDashboard.Visible = true;
            return true;
        }

        private void Bind(MenuItem item, ActionState state)
        {
            this.actionButtons.Add(new ActionButton(item) { ActionState = state });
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
                new SessionMenu(this).Popup();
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

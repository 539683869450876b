using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.Controls
{
    /// <summary>
    /// A tree of the entries of a data source under their folders, over a GtkTreeView of a Glade file: each row holds an image, a name and its entry
    /// (a folder row holds its folder entry).
    /// </summary>
    public class ConnectionTreeView : TreeView, IConnectionSource
    {
        #region Constants
        private const int COLUMN_IMAGE = 0;
        private const int COLUMN_NAME = 1;
        private const int COLUMN_CONNECTION = 2;
        private const char GROUP_SEPARATOR = '\\';
        #endregion

        #region Variables
        private readonly TreeStore store = new TreeStore(typeof(Gdk.Pixbuf), typeof(string), typeof(object));
        private readonly Dictionary<string, TreeIter> folders = new Dictionary<string, TreeIter>(StringComparer.OrdinalIgnoreCase);
        private Connection[] loadedConnections = new Connection[0];
        private bool loadedGroupsOnly;
        #endregion

        #region Constructors
        public ConnectionTreeView(IntPtr raw) : base(raw)
        {
            this.Model = this.store;
            this.HeadersVisible = false;

            var column = new TreeViewColumn();
            var imageRenderer = new CellRendererPixbuf();
            var nameRenderer = new CellRendererText();
            column.PackStart(imageRenderer, false);
            column.PackStart(nameRenderer, true);
            column.AddAttribute(imageRenderer, "pixbuf", COLUMN_IMAGE);
            column.AddAttribute(nameRenderer, "text", COLUMN_NAME);
            this.AppendColumn(column);

            this.RowActivated += (sender, args) => this.OnDoubleClick?.Invoke(this);
        }
        #endregion

        #region Events
        public event Action<IConnectionSource> OnDoubleClick;
        #endregion

        #region Properties
        public string CustomFilterString { get; set; }

        public Connection CurrentConnection => this.CurrentConnections.FirstOrDefault();

        public Connection[] CurrentConnections => this.CurrentSelectedNodes.Where(c => c.ConnectionType != ConnectionType.Group).ToArray();

        public Connection CurrentConnectionWithGroup => this.CurrentSelectedNodes.FirstOrDefault();

        public Connection[] CurrentConnectionsWithGroups => this.CurrentSelectedNodes;

        public string CurrentGroup
        {
            get
            {
                Connection connection = this.CurrentConnectionWithGroup;
                if (connection == null)
                {
                    return string.Empty;
                }

                return connection.ConnectionType == ConnectionType.Group ? connection.Group ?? string.Empty : connection.GroupMain ?? string.Empty;
            }
        }

        public Connection CurrentGroupConnection => this.CurrentSelectedNodes.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group);

        public Connection[] CurrentSelectedNodes
        {
            get
            {
                var nodes = new List<Connection>();
                foreach (TreePath path in this.Selection.GetSelectedRows())
                {
                    if (this.store.GetIter(out TreeIter iter, path) && this.store.GetValue(iter, COLUMN_CONNECTION) is Connection connection)
                    {
                        nodes.Add(connection);
                    }
                }

                return nodes.ToArray();
            }
        }

        public bool IsConnectionRootSelected => this.Selection.CountSelectedRows() == 0;

        public bool IsGroupSelected => this.CurrentGroupConnection != null;

        /// <summary>
        /// Whether the tree shows only the folders of the session entries.
        /// </summary>
        public bool ShowSessionGroupOnly { get; set; }

        /// <summary>
        /// Whether the tree shows only the folders of the credential entries.
        /// </summary>
        public bool ShowCredentialGroupOnly { get; set; }

        /// <summary>
        /// Whether the entry filter of the options applies to the tree as well as the filter typed in.
        /// </summary>
        public bool UseOptionFilter { get; set; } = true;
        #endregion

        #region Methods
        public void ApplyFilter(string filter)
        {
            this.CustomFilterString = filter;
            this.Rebuild();
            this.ExpandAll();
        }

        public void BeginRename()
        {
            TreePath[] rows = this.Selection.GetSelectedRows();
            if (rows.Length > 0)
            {
                this.SetCursor(rows[0], this.Columns[0], false);
            }
        }

        public TreeIter FindItem(string group)
        {
            return this.folders.TryGetValue(NormalizeGroup(group), out TreeIter iter) ? iter : TreeIter.Zero;
        }

        public TreeIter LoadGroup(string group, bool selectGroup)
        {
            TreeIter iter = this.EnsureFolder(NormalizeGroup(group), null);

            if (selectGroup && !iter.Equals(TreeIter.Zero))
            {
                this.SelectIter(iter);
            }

            return iter;
        }

        public void LoadGroups(Connection[] groups)
        {
            foreach (Connection group in (groups ?? new Connection[0]).Where(g => g != null && g.ConnectionType == ConnectionType.Group).OrderBy(g => g.Group, StringComparer.OrdinalIgnoreCase))
            {
                this.EnsureFolder(NormalizeGroup(group.Group), group);
            }
        }

        public void LoadConnectionList(Connection[] connections)
        {
            this.LoadConnectionList(connections, false);
        }

        public void LoadConnectionList(Connection[] connections, bool groupsOnly)
        {
            this.loadedConnections = connections ?? new Connection[0];
            this.loadedGroupsOnly = groupsOnly;
            this.Rebuild();
        }

        public void NotifyCurrentConnectionListChanged()
        {
            this.RefreshView(true);
        }

        public void RefreshView(bool keepSelection)
        {
            string group = keepSelection ? this.CurrentGroup : null;
            Connection connection = keepSelection ? this.CurrentConnection : null;

            this.Rebuild();

            if (connection != null)
            {
                this.SelectConnection(connection);
            }
            else if (!string.IsNullOrEmpty(group))
            {
                this.SelectGroup(group);
            }
        }

        public void SelectConnection(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            this.store.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, COLUMN_CONNECTION) is Connection current && current.ID == connection.ID)
                {
                    this.SelectIter(iter);
                    return true;
                }

                return false;
            });
        }

        public void SelectGroup(string group)
        {
            TreeIter iter = this.FindItem(group);
            if (iter.Equals(TreeIter.Zero))
            {
                this.Selection.UnselectAll();
                return;
            }

            this.SelectIter(iter);
        }

        public void SelectGroup(string group, ConnectionRootType rootType)
        {
            this.SelectGroup(group);
        }

        private static string NormalizeGroup(string group)
        {
            return (group ?? string.Empty).Split(';')[0].Trim(GROUP_SEPARATOR);
        }

        private TreeIter EnsureFolder(string group, Connection groupConnection)
        {
            if (string.IsNullOrEmpty(group))
            {
                return TreeIter.Zero;
            }

            if (this.folders.TryGetValue(group, out TreeIter existing))
            {
                if (groupConnection != null)
                {
                    this.store.SetValue(existing, COLUMN_CONNECTION, groupConnection);
                }

                return existing;
            }

            int separator = group.LastIndexOf(GROUP_SEPARATOR);
            string name = separator < 0 ? group : group.Substring(separator + 1);
            TreeIter parent = separator < 0 ? TreeIter.Zero : this.EnsureFolder(group.Substring(0, separator), null);
            Connection folder = groupConnection ?? ConnectionService.CreateVirtualGroupConnection(group);
            Gdk.Pixbuf image = ImageResources.GroupFolderSmall.ToPixbuf();

            TreeIter iter = parent.Equals(TreeIter.Zero)
                ? this.store.AppendValues(image, name, folder)
                : this.store.AppendValues(parent, image, name, folder);

            this.folders[group] = iter;
            return iter;
        }

        private bool IsVisible(Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.Group)
            {
                return true;
            }

            if (this.loadedGroupsOnly || this.ShowSessionGroupOnly || this.ShowCredentialGroupOnly)
            {
                return false;
            }

            string filter = this.CustomFilterString;
            return string.IsNullOrEmpty(filter)
                || (connection.Name ?? string.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
                || (connection.Host ?? string.Empty).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void Rebuild()
        {
            this.store.Clear();
            this.folders.Clear();

            Connection[] visible = this.loadedConnections.Where(c => c != null && this.IsVisible(c)).ToArray();

            this.LoadGroups(visible.Where(c => c.ConnectionType == ConnectionType.Group).ToArray());

            foreach (Connection connection in visible.Where(c => c.ConnectionType != ConnectionType.Group).OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase))
            {
                TreeIter parent = this.EnsureFolder(NormalizeGroup(connection.Group), null);
                Gdk.Pixbuf image = ImageService.GetSmallImage(connection).ToPixbuf();

                if (parent.Equals(TreeIter.Zero))
                {
                    this.store.AppendValues(image, connection.Name, connection);
                }
                else
                {
                    this.store.AppendValues(parent, image, connection.Name, connection);
                }
            }
        }

        private void SelectIter(TreeIter iter)
        {
            TreePath path = this.store.GetPath(iter);
            this.ExpandToPath(path);
            this.Selection.SelectIter(iter);
            this.ScrollToCell(path, null, false, 0, 0);
        }
        #endregion
    }
}

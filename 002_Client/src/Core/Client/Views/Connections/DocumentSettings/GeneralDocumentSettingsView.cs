/*
 * Edits the general fields of a document entry: name, parent group, display mode and display
 * monitor. The constructor stores the connection first, then fills the group combo from the
 * current connection cache and fills the two enum combos, whose choices depend on that connection.
 * The group can also be picked through a group-selection window, and the result is then looked up
 * among the rows already loaded. Save checks the name and both enum combos before writing the
 * fields back, and returns false when a check fails.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.DocumentSettings
{
    public class GeneralDocumentSettingsView : BaseConnectionSettingsView, IGeneralSettingsView
    {
        [Builder.Object] private readonly ComboBox cbFolderList;
        [Builder.Object] private readonly ComboBox cbDisplayMode;
        [Builder.Object] private readonly ComboBox cbDisplayMonitor;
        [Builder.Object] private readonly ListStore folderStore;
        [Builder.Object] private readonly ListStore displayStore;
        [Builder.Object] private readonly ListStore monitorStore;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Image imgConnectionImage;

        /// <summary>
        /// Column indexes into displayStore and monitorStore. Only COLUMN_ENUM is read here, to get
        /// the enum value of the active row.
        /// </summary>
        private const int COLUMN_TEXT = 0;
        private const int COLUMN_ENUM = 1;

        public GeneralDocumentSettingsView(Connection connection, string selectedGroup = null) : this(connection, BuilderHelper.CreateBuilder(nameof(GeneralDocumentSettingsView)), selectedGroup)
        {
        }

        private GeneralDocumentSettingsView(Connection connection, Builder builder, string selectedGroup = null) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Assigned before the fill calls because FillDisplayMode and the monitor predicate
            // both read Connection.
            Connection = connection;
            imgConnectionImage.Pixbuf = connection.LargeImage.ToPixbuf();
            txtName.Text = connection.Name;

            LoadGroups(connection, selectedGroup);
            FillDisplayMode();

            cbDisplayMonitor.PopulateLocalized<DisplayMonitor>(value => value == Connection.DisplayMonitor);
        }

        /// <summary>
        /// Returns the string in column 0 of the active folder row, or an empty string when no row
        /// is active.
        /// </summary>
        public string CurrentGroup
        {
            get
            {
                if (cbFolderList.GetActiveIter(out var iter))
                {
                    return cbFolderList.Model?.GetValue(iter, 0) as string;
                }

                return string.Empty;
            }
        }

        public string OldGroup { get; set; }

        private Connection Connection { get; }

        public override bool Save()
        {
            // Encrypt is set before validation, so it stays true on the connection even when Save
            // fails.
            Connection.Encrypt = true;

            if (string.IsNullOrEmpty(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDataEntryNameIsRequired);
                return false;
            }

            Connection.Name = txtName.Text;

            // Both enum combos need an active row. If either has none, Save returns false with the
            // name already written.
            if (!cbDisplayMode.GetActiveIter(out var iter))
            {
                return false;
            }

            Connection.DisplayMode = (ConnectionDisplayMode)displayStore.GetValue(iter, COLUMN_ENUM);

            if (!cbDisplayMonitor.GetActiveIter(out var monitorIter))
            {
                return false;
            }

            Connection.DisplayMonitor = (DisplayMonitor)monitorStore.GetValue(monitorIter, COLUMN_ENUM);

            var group = CurrentGroup;
            Connection.Group = group == string.Empty ? string.Empty : group;

            return true;
        }

        private void LoadGroups(Connection connection, string selectedGroup)
        {
            // The full group list is built when no group was imposed or the entry already has a
            // name. Otherwise the combo is locked to selectedGroup.
            if (selectedGroup == null || connection.Name != string.Empty)
            {
                // Groups come from the private vault cache when the private manager is current,
                // otherwise from the current UI engine cache. Only connections whose group details
                // allow adding entries are used.
                var connections = PrivateConnectionManager.IsCurrent ? EngineCurrencyManager.PrivateVaultEngine.ConnectionsCache : EngineCurrencyManager.CurrentUIEngine.ConnectionsCache;
                var availableConnections = new List<Connection>();
                foreach (var conn in connections)
                {
                    if (conn.GroupDetails.AllowAddEntryInGroup)
                    {
                        availableConnections.Add(conn);
                    }
                }

                // Distinct drops repeated group paths. A path ending with this entry's name is
                // skipped, so for an entry named "Docs" a group "Files\Docs" is not offered.
                foreach (var group in availableConnections.Select(conn => conn.Group).Distinct().ToArray())
                {
                    if (!group.EndsWith(connection.Name))
                    {
                        var iter = folderStore.AppendValues(group);

                        if (group == selectedGroup)
                        {
                            cbFolderList.SetActiveIter(iter);
                        }
                    }
                }

                // The empty row, appended last, means no group. It becomes active when the
                // connection has no group.
                var treeIter = folderStore.AppendValues(string.Empty);
                if (connection.Group == string.Empty)
                {
                    cbFolderList.SetActiveIter(treeIter);
                }

                // Records the selection as it stands once loading is done. The locked branch below
                // leaves OldGroup unset.
                OldGroup = CurrentGroup;
            }
            else
            {
                // Only selectedGroup is listed and the combo is disabled, so the entry stays in
                // that group.
                cbFolderList.SetActiveIter(folderStore.AppendValues(selectedGroup));
                cbFolderList.Sensitive = false;
            }
        }

        private void FillDisplayMode()
        {
            // These two display modes are never offered here. External is added to the list below
            // unless some connection type of the data entry supports external display.
            var removedValues = new List<ConnectionDisplayMode>(new[] { ConnectionDisplayMode.EmbeddedOrExternal, ConnectionDisplayMode.EmbeddedExternalTool });
            var external = false;

            foreach (var dataEntryConnectionTypeInfo in Connection.DataEntry.ConnectionTypeInfos)
            {
                // One supporting type is enough, so the scan stops at the first one found.
                if (DataEntryConnectionTypeManager.Find(dataEntryConnectionTypeInfo.DataEntryConnectionType, dataEntryConnectionTypeInfo.SubConnectionType).SupportExternal)
                {
                    external = true;
                    break;
                }
            }

            if (!external)
            {
                removedValues.Add(ConnectionDisplayMode.External);
            }

            cbDisplayMode.PopulateLocalized<ConnectionDisplayMode>(value => value == Connection.DisplayMode, removedValues.ToArray());
        }

        private void OnBrowseFolder(object sender, System.EventArgs args)
        {
            SelectGroupWindow selectGroupWindow = new SelectGroupWindow();

            var conns = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.Connections : ConnectionManager.Connections;
            var currentGroup = CurrentGroup;

            // With virtual groups allowed, every connection is passed to the picker. Otherwise
            // only the groups GroupConnectionManager reports as available for this connection are
            // passed.
            selectGroupWindow.LoadConnectionList(currentGroup, ConnectionManager.DataSourceSettings.AllowVirtualGroups ? conns : GroupConnectionManager.GetAvailableGroups(conns, Connection), true, false, true);

            try
            {
                // Any response other than OK leaves the selection unchanged. The finally block
                // destroys the window on both paths.
                if (selectGroupWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                currentGroup = GroupConnectionTypeManager.SanitizeGroup(selectGroupWindow.CurrentGroup);
            }
            finally
            {
                selectGroupWindow.Destroy();
            }

            // With department filters set, the group is split on ';', empty parts are dropped, and
            // the remaining parts are joined again by the ';' lambda.
            if (!ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSource.Filters.Departments))
            {
                var groups = currentGroup.Split(';');
                currentGroup = ExtensionUtils.Aggregate(groups.Where(g => !string.IsNullOrEmpty(g)), (p, n) => p + ";" + n, string.Empty);
            }

            // Walks the loaded rows and activates the first one whose text equals the group
            // exactly. Returning true stops the walk, and a group that is not in the list changes
            // nothing.
            folderStore.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
            {
                if (!(model.GetValue(iter, 0) is string value) || !value.Equals(currentGroup))
                {
                    return false;
                }

                cbFolderList.SetActiveIter(iter);
                return true;
            });
        }

        private void OnDisplayModeChanged(object sender, System.EventArgs args)
        {
            if (!cbDisplayMode.GetActiveIter(out var iter))
            {
                return;
            }

            // The monitor combo is disabled for Embedded and enabled for every other mode.
            cbDisplayMonitor.Sensitive = (ConnectionDisplayMode)displayStore.GetValue(iter, COLUMN_ENUM) != ConnectionDisplayMode.Embedded;
        }
    }
}

/*
 * Edits the general settings of a contact entry in a GTK form: its name, its group (folder), its
 * display mode and its display monitor. The constructor binds the builder widgets, then fills the
 * folder, display-mode and monitor combo boxes from the connection and the cached entries. Save
 * validates the form and copies the choices back into the same Connection object, returning false
 * to block saving. OnBrowseFolder and OnDisplayModeChanged are signal handlers that keep the
 * folder selection and the monitor combo in step while the user edits.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ContactSettings
{
    public class ContactGeneralSettingsView : BaseConnectionSettingsView, IGeneralSettingsView
    {
        /// <summary>
        /// Column indexes in the list stores: column 0 holds the display text and column 1 the enum
        /// value that Save and OnDisplayModeChanged read back.
        /// </summary>
        private const int COLUMN_TEXT = 0;
        private const int COLUMN_ENUM = 1;

        [Builder.Object]
        private readonly ComboBox cbFolderList;
        [Builder.Object]
        private readonly ComboBox cbDisplayMode;
        [Builder.Object]
        private readonly ComboBox cbDisplayMonitor;
        [Builder.Object]
        private readonly ListStore folderStore;
        [Builder.Object]
        private readonly ListStore displayStore;
        [Builder.Object]
        private readonly ListStore monitorStore;
        [Builder.Object]
        private readonly Entry txtName;
        [Builder.Object]
        private readonly Image imgConnectionImage;

        public ContactGeneralSettingsView(Connection connection, string selectedGroup = null) 
            : this(connection, BuilderHelper.CreateBuilder(), selectedGroup)
        {
        }

        /// <summary>
        /// Autoconnect must run first because it fills the [Builder.Object] fields. Connection must
        /// be assigned before FillDisplayMode and the monitor predicate, since both read it.
        /// </summary>
        private ContactGeneralSettingsView(Connection connection, Builder builder, string selectedGroup = null) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            Connection = connection;

            imgConnectionImage.Pixbuf = connection.LargeImage.ToPixbuf();
            txtName.Text = connection.Name;

            LoadGroups(connection, selectedGroup);
            FillDisplayMode();
            EnumHelper.PopulateLocalized(cbDisplayMonitor, value => value == Connection.DisplayMonitor);
        }

        public string CurrentGroup
        {
            get
            {
                // Returns the text of the active folder row, or string.Empty when no row is
                // active; the empty "no group" row also yields string.Empty.
                if (cbFolderList.GetActiveIter(out var iter))
                {
                    return cbFolderList.Model?.GetValue(iter, COLUMN_TEXT) as string;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Set from the initial selection only in the editable path of LoadGroups; the locked path
        /// leaves it untouched.
        /// </summary>
        public string OldGroup { get; set; }

        private Connection Connection { get; }

        public override bool Save()
        {
            // Encrypt is set before any check, so it stays true even when Save returns false.
            Connection.Encrypt = true;
            if (string.IsNullOrEmpty(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheEntryNameIsRequired);
                return false;
            }

            // Name is written before the combo checks, so a false result further down can still
            // leave the name changed.
            Connection.Name = txtName.Text;

            if (cbDisplayMode.GetActiveIter(out var modeIter))
            {
                Connection.DisplayMode = (ConnectionDisplayMode)displayStore.GetValue(modeIter, COLUMN_ENUM);
            }
            else
            {
                // A missing display-mode selection rejects the save without showing a message.
                return false;
            }

            if (cbDisplayMonitor.GetActiveIter(out var monitorIter))
            {
                Connection.DisplayMonitor = (DisplayMonitor)monitorStore.GetValue(monitorIter, COLUMN_ENUM);
            }
            else
            {
                return false;
            }

            var group = CurrentGroup;
            Connection.Group = group == string.Empty ? string.Empty : group;
            return true;
        }

        /// <summary>
        /// Takes one of two paths. If there is no preselected group, or the entry already has a
        /// name, a full, selectable group list is built. Otherwise only selectedGroup is shown and
        /// the combo is locked; for example, an unnamed entry with selectedGroup "A\B" gets a
        /// single, disabled "A\B" row.
        /// </summary>
        private void LoadGroups(Connection connection, string selectedGroup)
        {
            if (selectedGroup == null || connection.Name != string.Empty)
            {
                // Groups come from the private vault cache when the private connection manager is
                // current, and from the current UI engine otherwise.
                var connections = PrivateConnectionManager.IsCurrent
                    ? EngineCurrencyManager.PrivateVaultEngine.ConnectionsCache
                    : EngineCurrencyManager.CurrentUIEngine.ConnectionsCache;

                var list = new List<Connection>();
                foreach (var conn in connections)
                {
                    if (conn.GroupDetails.AllowAddEntryInGroup)
                    {
                        list.Add(conn);
                    }
                }

                // Distinct makes each group appear once, however many entries share it.
                var groups = list
                    .Select(conn => conn.Group)
                    .Distinct()
                    .ToArray();

                foreach (var group in groups)
                {
                    // This is a plain suffix test. An entry named "Team" hides both "Clients\Team"
                    // and "Clients\MyTeam". With an empty name every group matches, so only the
                    // empty row gets added.
                    if (!group.EndsWith(connection.Name))
                    {
                        var iter = folderStore.AppendValues(group);
                        if (group == selectedGroup)
                        {
                            cbFolderList.SetActiveIter(iter);
                        }
                    }
                }

                // The empty row means "no group". It is appended last, so when the entry's group
                // is empty this SetActiveIter overrides any earlier match.
                var noGroup = folderStore.AppendValues(string.Empty);
                if (connection.Group == string.Empty)
                {
                    cbFolderList.SetActiveIter(noGroup);
                }

                OldGroup = CurrentGroup;
            }
            else
            {
                cbFolderList.SetActiveIter(folderStore.AppendValues(selectedGroup));
                cbFolderList.Sensitive = false;
            }
        }

        private void FillDisplayMode()
        {
            // Undocked and Full are never offered; External is offered only when at least one
            // connection type of the entry supports it.
            var excludedModes = new List<ConnectionDisplayMode>
            {
                ConnectionDisplayMode.Undocked,
                ConnectionDisplayMode.Full
            };

            var supportsExternal = false;
            foreach (var dataEntryConnectionTypeInfo in Connection.DataEntry.ConnectionTypeInfos)
            {
                var providerInfo = DataEntryConnectionTypeManager.Find(
                    dataEntryConnectionTypeInfo.DataEntryConnectionType,
                    dataEntryConnectionTypeInfo.SubConnectionType);

                if (providerInfo.SupportExternal)
                {
                    supportsExternal = true;
                    // One supporting provider is enough, so the scan stops at the first one.
                    break;
                }
            }

            if (!supportsExternal)
            {
                excludedModes.Add(ConnectionDisplayMode.External);
            }

            EnumHelper.PopulateLocalized(cbDisplayMode, value => value == Connection.DisplayMode, excludedModes.ToArray());
        }

        private void OnBrowseFolder(object sender, EventArgs args)
        {
            var selectGroupWindow = new SelectGroupWindow();
            var connections = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.Connections : ConnectionManager.Connections;
            var group = CurrentGroup;
            // When virtual groups are allowed, every connection is offered; otherwise the list is
            // narrowed by GroupConnectionManager for this entry.
            selectGroupWindow.LoadConnectionList(group, ConnectionManager.DataSourceSettings.AllowVirtualGroups ? connections : GroupConnectionManager.GetAvailableGroups(connections, Connection), true, false, true);
            try
            {
                if (selectGroupWindow.Run() != (int) ResponseType.Ok)
                {
                    return;
                }
                group = GroupConnectionTypeManager.SanitizeGroup(selectGroupWindow.CurrentGroup);
            }
            finally
            {
                // The dialog is destroyed on OK, on cancel and on an exception alike.
                selectGroupWindow.Destroy();
            }
            // With department filters active, empty segments between semicolons are dropped before
            // the parts are combined again.
            if (!ArrayUtils.IsNullOrEmpty(ConnectionManager.DataSource.Filters.Departments))
            {
                var strArray = group.Split(';');
                group = strArray.Where(g => !string.IsNullOrEmpty(g)).Aggregate((p, n) => p + ";" + n, string.Empty);
            }

            // Walks the rows and stops at the first exact text match. If no row matches, the
            // current selection stays and no row is added.
            folderStore.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COLUMN_TEXT) is string str) || !str.Equals(group))
                {
                    return false;
                }

                cbFolderList.SetActiveIter(iter);
                return true;
            });
        }

        private void OnDisplayModeChanged(object sender, EventArgs args)
        {
            if (!cbDisplayMode.GetActiveIter(out var iter))
            {
                return;
            }

            var enumValue = (ConnectionDisplayMode)displayStore.GetValue(iter, COLUMN_ENUM);
            // The monitor choice is disabled for Integrated mode and enabled for every other mode.
            cbDisplayMonitor.Sensitive = enumValue != ConnectionDisplayMode.Integrated;
        }
    }
}

using System;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.GroupSettings
{
    /// <summary>
    /// The general page of a folder entry's settings: its name and the folder it is in (its path).
    /// </summary>
    public class GroupGeneralSettingsView : BaseConnectionSettingsView, IGeneralSettingsView
    {
        #region Constants
        private const int COLUMN_TEXT = 0;
        #endregion

        #region Fields
        [Builder.Object] private readonly Image imgConnectionImage;
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly ComboBox cbFolderList;
        [Builder.Object] private readonly ListStore folderStore;
        private readonly Connection connection;
        #endregion

        #region Constructors
        public GroupGeneralSettingsView(Connection connection, bool isNew) : this(connection, BuilderHelper.CreateBuilder())
        {
            this.LoadGroups(GroupConnectionTypeManager.GetParentGroup(connection.Group));
            this.cbFolderList.Sensitive = isNew;
        }

        private GroupGeneralSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.imgConnectionImage.Pixbuf = connection.LargeImage?.ToPixbuf();
            this.txtName.Text = connection.Name ?? string.Empty;
        }
        #endregion

        #region Properties
        public string CurrentGroup
        {
            get
            {
                return this.cbFolderList.GetActiveIter(out TreeIter iter) ? this.folderStore.GetValue(iter, COLUMN_TEXT) as string ?? string.Empty : string.Empty;
            }
        }

        public string OldGroup { get; set; }
        #endregion

        #region Methods
        public override bool Save()
        {
            if (string.IsNullOrWhiteSpace(this.txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheFolderNameIsRequired);
                return false;
            }

            this.connection.Name = this.txtName.Text.Trim();
            string parent = this.CurrentGroup;
            this.connection.Group = string.IsNullOrEmpty(parent) ? this.connection.Name : parent + "\\" + this.connection.Name;
            return true;
        }

        private void LoadGroups(string selectedGroup)
        {
            this.folderStore.Clear();
            TreeIter selected = this.folderStore.AppendValues(string.Empty);

            Connection[] connections = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.Connections : ConnectionManager.Connections;
            var groups = GroupConnectionManager.GetAvailableGroups(connections, this.connection).Select(c => c.Group).Where(g => !string.IsNullOrEmpty(g)).Distinct().OrderBy(g => g);

            foreach (string group in groups)
            {
                TreeIter iter = this.folderStore.AppendValues(group);

                if (string.Equals(group, selectedGroup, StringComparison.OrdinalIgnoreCase))
                {
                    selected = iter;
                }
            }

            if (!string.IsNullOrEmpty(selectedGroup) && this.folderStore.GetValue(selected, COLUMN_TEXT) as string != selectedGroup)
            {
                selected = this.folderStore.AppendValues(selectedGroup);
            }

            this.cbFolderList.SetActiveIter(selected);
            this.OldGroup = this.CurrentGroup;
        }

        private void OnBrowseFolder(object sender, EventArgs args)
        {
            var selectGroupWindow = new SelectGroupWindow();
            Connection[] connections = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.Connections : ConnectionManager.Connections;
            selectGroupWindow.LoadConnectionList(this.CurrentGroup, connections, false, false);

            try
            {
                if (selectGroupWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                string group = GroupConnectionTypeManager.SanitizeGroup(selectGroupWindow.CurrentGroup);
                this.LoadGroups(group);
            }
            finally
            {
                selectGroupWindow.Destroy();
            }
        }
        #endregion
    }
}

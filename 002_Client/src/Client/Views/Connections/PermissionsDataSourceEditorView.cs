/*
 * Edits one permission right either on a connection's root or on a data source's permissions
 * provider, depending on which public constructor is used. The combo offers every override choice
 * except Everyone, and its first row is relabelled to show the default or inherited value.
 * Choosing Custom reveals a role label and a browse button for picking roles and users. Roles live
 * in a working array that BatchEdit merges into and the browser replaces. Save builds a
 * PermissionDataSourceSecurityRoleInfo from the override and roles and writes it to the chosen
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Interfaces;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using GLib;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections
{
    public class PermissionsDataSourceEditorView : Grid, ISettingPage
    {
        [UI] readonly Label lblPermissionName = null;
        [UI] readonly Label lblRolesUsers = null;
        [UI] readonly ComboBox cbSecurityRoleOverride = null;
        [UI] readonly Button butBrowseUser = null;
        [UI] readonly ListStore securityRoleStore = null;

        /// <summary>
        /// The right being edited, set once by the private constructor and readable from outside.
        /// </summary>
        public readonly SecurityRoleDataSourceRight RoleRight;

        private readonly Connection connection;
        private BaseConnectionDataSource dataSource = null;

        private readonly bool isConnectionSettings;
        private readonly bool isRoot;

        private string[] roles;
        private SecurityRoleOverride securityRoleOverride;
        
        /// <summary>
        /// Both public constructors first run the private one, which binds widgets and sets
        /// RoleRight. They then set their target before LoadPermission, which reads it.
        /// </summary>
        public PermissionsDataSourceEditorView(Connection connection, SecurityRoleDataSourceRight roleRight) : this(roleRight, BuilderHelper.CreateBuilder())
        {
            this.connection = connection;
            this.isConnectionSettings = true;
            // Only a Root connection shows the default value rather than the inherited text in
            // SetDefaultLabel.
            this.isRoot = connection.ConnectionType == ConnectionType.Root;
            LoadPermission();
        }

        public PermissionsDataSourceEditorView(BaseConnectionDataSource dataSource, SecurityRoleDataSourceRight roleRight) : this(roleRight, BuilderHelper.CreateBuilder())
        {
            this.dataSource = dataSource;
            this.isConnectionSettings = false;
            LoadPermission();
        }

        private PermissionsDataSourceEditorView(SecurityRoleDataSourceRight roleRight, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.RoleRight = roleRight;
            lblPermissionName.Text = LocalizationService.GetEnumText(this.RoleRight) + ":";
        }

        public bool Save()
        {
            // Custom with a null or empty roles array is refused: a validation message naming the
            // right is shown and false is returned. Every other combination, including Custom with
            // at least one role, is saved.
            if (GetCurrentOverride() != SecurityRoleOverride.Custom || !ArrayUtils.IsNullOrEmpty(this.roles))
            {
                var info = new PermissionDataSourceSecurityRoleInfo(RoleRight);
                info.Roles = roles;
                info.Override = GetCurrentOverride();

                if (isConnectionSettings)
                {
                    connection.Root.SetPermissions(info);
                }
                else
                {
                    // On the data-source path the provider is fetched, updated, then handed back
                    // to the data source to persist.
                    IPermissionsProvider permissionsProvider = GetCurrentPermissionsProvider();
                    permissionsProvider.SetPermissions(info);
                    dataSource.SavePermissions(permissionsProvider);
                }
            }
            else
            {
                UIManager.ShowValidationMessage(string.Concat(MsgResources.SelectRoleOrUserForCustomSecurity, " [", LocalizationManager.GetEnumText(this.RoleRight), "]"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing for null or empty input. Otherwise it selects the first Custom row, merges
        /// the given roles into the current ones, and refreshes the label.
        /// </summary>
        public void BatchEdit(string[] batchRoles)
        {
            if (ArrayUtils.IsNullOrEmpty(batchRoles))
                return;

            if (this.securityRoleStore.GetIterFirst(out TreeIter iter))
            {
                do
                {
                    // Column 1 of the store holds the SecurityRoleOverride, and the loop stops at
                    // the first Custom row.
                    if ((SecurityRoleOverride)this.securityRoleStore.GetValue(iter, 1) == SecurityRoleOverride.Custom)
                    {
                        this.cbSecurityRoleOverride.SetActiveIter(iter);
                        break;
                    }
                }
                while (this.securityRoleStore.IterNext(ref iter));
            }

            this.roles = ArrayUtils.Merge(this.roles, batchRoles);
            this.RefreshRoleLabel();
        }

        private IPermissionsProvider GetCurrentPermissionsProvider()
        {
            return this.dataSource.GetPermissionsProvider();
        }

        private SecurityRoleOverride GetCurrentOverride()
        {
            // Reads the override from column 1 of the active row.
            this.cbSecurityRoleOverride.GetActiveIter(out TreeIter iter);
            return (SecurityRoleOverride) this.cbSecurityRoleOverride.Model.GetValue(iter, 1);
        }

        private void LoadPermission()
        {
            List<SecurityRoleOverride> uiExclude = new List<SecurityRoleOverride>();

            uiExclude.Add(SecurityRoleOverride.Everyone);
            // The stored info's roles become the working array, and its Override is preselected in
            // the combo.
            var info = this.isConnectionSettings ? this.connection.Root.GetPermissions(this.RoleRight) : this.GetCurrentPermissionsProvider().GetPermissions(this.RoleRight);

            roles = info.Roles;
            RefreshRoleLabel();
            cbSecurityRoleOverride.PopulateLocalized<SecurityRoleOverride>(value => (value == info.Override), uiExclude.ToArray());
            SetDefaultLabel();
        }

        /// <summary>
        /// FormatRoles gets a copy of the array rather than the working array itself.
        /// </summary>
        private void RefreshRoleLabel()
        {
            this.lblRolesUsers.Text = SecurityRoleManager.FormatRoles(roles.Clone() as string[]);
        }

        /// <summary>
        /// Root connections and data sources show "Default" with Allowed or Disallowed from
        /// SecurityRoleManager.GetDefaultValue, and other connections show the inherited text. The
        /// text overwrites column 0 of the model's first row.
        /// </summary>
        private void SetDefaultLabel()
        {
            string defaultValue;

            if (isRoot || !isConnectionSettings)
            {
                defaultValue = SecurityRoleManager.GetDefaultValue(RoleRight) ? BusinessResources.SecurityRoleOverride_Allowed : BusinessResources.SecurityRoleOverride_Disallowed;
                defaultValue = BusinessResources.SecurityRoleOverride_Default + " (" + defaultValue + ")";
            }
            else
            {
                defaultValue = BusinessResources.SecurityRoleOverride_Inherited;
            }

            this.cbSecurityRoleOverride.Model.GetIterFirst(out TreeIter iter);
            this.cbSecurityRoleOverride.Model.SetValue(iter, 0, defaultValue);
        }

        #region Event Handlers

        /// <summary>
        /// The role label and browse button are shown only for the Custom override.
        /// </summary>
        private void OnSecurityRoleChanged(object sender, EventArgs args)
        {
            this.lblRolesUsers.Visible = GetCurrentOverride() == SecurityRoleOverride.Custom;
            this.butBrowseUser.Visible = GetCurrentOverride() == SecurityRoleOverride.Custom;
        }

        /// <summary>
        /// The browser starts with the current roles preselected, and roles are replaced only on
        /// Ok. The window is destroyed even if Run throws, and the label is refreshed afterwards.
        /// </summary>
        private void OnBrowseUser(object sender, EventArgs args)
        {
            var securityForm = new SecurityRoleBrowserWindow(SecurityManager.DefaultManager,null);
            securityForm.LoadUserRolesToSelection(this.roles);
            try
            {
                if (securityForm.Run() == (int)ResponseType.Ok)
                {
                    this.roles = securityForm.Roles;
                }
            }
            finally
            {
                securityForm.Destroy();
            }

            this.RefreshRoleLabel();
        }

        #endregion
    }
}

/*
 * Lists every custom role as a checklist that controls which roles a user belongs to. LoadSettings
 * reads the role IDs stored in the user's custom security and adds one row per Custom role, with
 * the membership flag in column 0 and the RoleEntity in column 5. The select-all buttons and the
 * cell toggle change only column 0. Save walks the rows, copies each flag into the role's
 * UI.IsMember, and writes the IDs of checked roles back as custom security XML. OptionChanged
 * follows "UserType" so the controls can be hidden or disabled for administrators.
 */
using System;
using System.Linq;
using Client;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Helpers;
using Client.Interfaces;

namespace Client.Views.Management.User
{
    public class UserUserGroupsSettingsView : Gtk.Grid, ISettingPage, IOptionChangeAware
    {
        /// <summary>
        /// Column indexes follow the AppendValues order in LoadSettings: flag, image, name,
        /// description, admin icon, entity.
        /// </summary>
        private const int MODEL_COLUMN_IS_MEMBER = 0;
        private const int MODEL_COLUMN_VALUE = 5;
        
        #region Properties

        [Builder.Object] private readonly Gtk.Frame frameRoles = null;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowCustom = null;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin = null;
		[Builder.Object] private readonly Box boxCustom = null;
		[Builder.Object] private readonly Box boxAdmin = null;
        [Builder.Object] private readonly Button butSelectAll = null;
        [Builder.Object] private readonly Button butUnselectAll = null;
        [Builder.Object] private readonly TreeView tvRoles = null;
        [Builder.Object] private readonly ListStore storeRoles = null;

        private readonly UserEntity user;
        private readonly ISecurityManager manager;
        
        private CustomSecurity customSecurity;
        private UserType currentUserType;
        #endregion

        #region Constructors

        public UserUserGroupsSettingsView(UserEntity user, ISecurityManager manager)
            : this(user, manager, BuilderHelper.CreateBuilder())
        {

        }

        private UserUserGroupsSettingsView(UserEntity user, ISecurityManager manager, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.user = user;
            this.manager = manager;
			this.currentUserType = user.UserSecurity.IsAdministrator ? UserType.Administrator : UserType.User;

			boxCustom.Add(new Views.Controls.InfoTextView { Text = UIResources.lblCustomRolesWarning });
			boxAdmin.Add(new Views.Controls.InfoTextView { Text = UIResources.lblRolesAreOnlyAvailableIfTheUserIsNotAnAdministrator });

            LoadSettings();
            SetControlStates();
        }

        #endregion

        #region ISettingsPage Members

        public bool Save()
        {
            // The custom security is read again from the user, so the XML written back starts from
            // the user's current data and only CustomRoles is replaced.
            customSecurity = user.UserSecurity.GetCustomSecurityObject();

            var roles = new System.Collections.Generic.List<RoleEntity>();

            storeRoles.Foreach((model, path, iter) =>
            {
                RoleEntity role = model.GetValue(iter, MODEL_COLUMN_VALUE) as RoleEntity;

                // Rows without a RoleEntity are skipped. Returning false keeps Foreach visiting
                // the remaining rows.
                if (role == null)
                {
                    return false;
                }

                role.UI.IsMember = (bool)storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER);
                roles.Add(role);

                return false;
            });

            // For example, with three rows where only the second is checked, CustomRoles becomes a
            // one-element array holding that role's ID string. With none checked, it becomes an
            // empty array.
            customSecurity.CustomRoles = roles.Where(r => r.UI.IsMember).Select(r => r.UserSecurity.ID.ToString()).ToArray();

            user.UserSecurity.CustomSecurity = customSecurity.ToXml();

            // There is no validation here, so this page never blocks a save.
            return true;
        }

        /// <summary>
        /// Only "UserType" carrying a UserType value is acted on. Any other name or value type is
        /// ignored.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            if (optionName is null)
                return;

            switch (optionName)
            {
                case "UserType":
                    if (option is UserType)
                    {
                        var userType = (UserType)option;

                        currentUserType = userType;

                        SetControlStates();
                    }
                    break;
            }
        }

        #endregion

        #region Methods
        
        private bool IsMemberOfRole(Guid roleID)
        {
            if (customRoles is null)
                return false;

            // The current-culture, case-insensitive comparison lets a stored upper-case ID match
            // the lower-case text that Guid.ToString() produces.
            return customRoles.Any(r => string.Equals(r, roleID.ToString(), StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Starts empty and is overwritten by LoadSettings before any row is added. It takes
        /// whatever CustomRoles holds, which is why IsMemberOfRole checks for null.
        /// </summary>
        private string[] customRoles = ArrayUtils.Empty;

        private void LoadSettings()
        {
            customSecurity = user.UserSecurity.GetCustomSecurityObject();
            customRoles = customSecurity.CustomRoles;

            // Only roles whose RoleType is Custom are listed.
            var roles = manager.GetAllRoles(false, true).Where(role => role.RoleType == RoleType.Custom);

            foreach (var role in roles)
            {
                // The entity itself goes in the last column so Save can get it back. The admin
                // icon is set only for administrator roles.
                storeRoles.AppendValues(IsMemberOfRole(role.UserSecurity.ID), role.SmallImage.ToPixbuf(), role.UserSecurity.Name, role.UserAccount.FullName, role.UserSecurity.IsAdministrator ? ImageResources.StatusSuccessSmall.ToPixbuf() : null, role);
            }
        }

        /// <summary>
        /// For administrators, the roles frame is hidden, the admin note is shown and the select
        /// buttons are disabled. Tree sensitivity depends only on what the manager supports.
        /// </summary>
        private void SetControlStates()
        {
            UserType userType = currentUserType;

            scrolledWindowAdmin.Visible = (userType == UserType.Administrator);

            tvRoles.Sensitive = manager.IsRoleSupported || manager.IsCustomRoleSupported;
            butSelectAll.Sensitive = (userType != UserType.Administrator) && (manager.IsRoleSupported || manager.IsCustomRoleSupported);
            butUnselectAll.Sensitive = (userType != UserType.Administrator) && (manager.IsRoleSupported || manager.IsCustomRoleSupported);

            scrolledWindowCustom.Visible = manager.IsActiveDirectoryRoleSupported;

            frameRoles.Visible = (userType != UserType.Administrator);
        }

        #endregion

        #region Events

        private void OnSelectAll(object sender, EventArgs args)
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, true);
                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            storeRoles.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, false);
                return false;
            });
        }

        /// <summary>
        /// args.Path is the row path string from the toggle signal. Unresolvable paths and non-bool
        /// values are ignored, and the entity is not touched until Save.
        /// </summary>
        private void OnToggleIsMember(object sender, ToggledArgs args)
        {
            Gtk.TreeIter iter;

            if (!storeRoles.GetIterFromString(out iter, args.Path))
            {
                return;
            }

            if (!(storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER) is bool originalValue))
            {
                return;
            }

            storeRoles.SetValue(iter, MODEL_COLUMN_IS_MEMBER, !originalValue);
        }

        #endregion
    }
}

/*
 * Lists every repository as a checklist that controls which vaults a user can access. LoadSettings
 * adds one row per repository from the manager, with the access flag in column 0 and the
 * RepositoryEntity in column 4. A row is checked when its ID matches one of the user's current
 * repositories. The select-all buttons and the cell toggle change only column 0. Save copies each
 * flag into the entity's Selected property and passes the checked entities to SaveRepositories.
 * OptionChanged follows "UserType" so the vault list can be hidden for administrators.
 */
using System;
using System.Linq;
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Client.Interfaces;

namespace Client.Views.Management.User
{
	public class UserVaultsSettingsView : Gtk.Grid, ISettingPage, IOptionChangeAware
	{
        /// <summary>
        /// Column indexes follow the AppendValues order in LoadSettings: flag, image, name,
        /// description, entity.
        /// </summary>
        private const int MODEL_COLUMN_HAS_ACCESS = 0;
        private const int MODEL_COLUMN_VALUE = 4;

        #region Properties
		[Builder.Object] private readonly Frame frameVaults = null;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin = null;
		[Builder.Object] private readonly Box boxAdmin = null;
        [Builder.Object] private readonly Button butSelectAll = null;
        [Builder.Object] private readonly Button butUnselectAll = null;
        [Builder.Object] private readonly TreeView tvVaults = null;
        [Builder.Object] private readonly ListStore storeVaults = null;

        private readonly UserEntity user;
        private readonly ISecurityManager manager;

        private UserType currentUserType;
        #endregion

        #region Constructors

        public UserVaultsSettingsView(UserEntity user, ISecurityManager manager)
            : this(user, manager, BuilderHelper.CreateBuilder())
        {

        }

        private UserVaultsSettingsView(UserEntity user, ISecurityManager manager, Builder builder)
             : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.user = user;
            this.manager = manager;
			this.currentUserType = user.UserSecurity.IsAdministrator ? UserType.Administrator : UserType.User;

			boxAdmin.Add(new Views.Controls.InfoTextView { Text = UIResources.lblRepositoriesAreOnlyAvailableIfTheUserIsNotAnAdministrator });

            LoadSettings();
            SetControlStates();
        }

        #endregion

        #region ISettingsPage Members

        public bool Save()
        {
            var vaults = new System.Collections.Generic.List<RepositoryEntity>();

            storeVaults.Foreach((model, path, iter) =>
            {
                RepositoryEntity vault = model.GetValue(iter, MODEL_COLUMN_VALUE) as RepositoryEntity;

                if (vault == null)
                {
                    return false;
                }

                // This sets Selected on the RepositoryEntity objects held in the store, so Save
                // changes those objects as well as the user.
                vault.Selected = (bool)storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS);
                vaults.Add(vault);

                return false;
            });

            // For example, with three vaults where the first and third are checked, two entities
            // are saved. With none checked, an empty array is saved. Save always returns true.
            user.UserSecurity.SaveRepositories(vaults.Where(r => r.Selected).ToArray());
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
        
        private void LoadSettings()
        {
            var userVaults = user.UserSecurity.GetRepositories();

            var vaults = manager.GetAllRepositories();

            for (int i = 0; i < vaults.Length; i++)
            {
                var vault = vaults[i];

                // Access is matched by ID, not by object identity, so separate entity instances
                // for the same repository still count. Each row scans the user's whole list.
                storeVaults.AppendValues(userVaults.Any(s => s.ID == vault.ID), vault.SmallImage.ToPixbuf(), vault.Name, vault.Description, vault);
            }
        }

        /// <summary>
        /// Unlike the roles page, nothing here depends on what the manager supports, and the tree's
        /// sensitivity is never changed.
        /// </summary>
        private void SetControlStates()
        {
            UserType userType = currentUserType;

            scrolledWindowAdmin.Visible = (userType == UserType.Administrator);

            butSelectAll.Sensitive = userType != UserType.Administrator;
            butUnselectAll.Sensitive = userType != UserType.Administrator;

            frameVaults.Visible = (userType != UserType.Administrator);
        }
        #endregion

        #region Events

        /// <summary>
        /// Returning false from the callback lets Foreach visit every row.
        /// </summary>
        private void OnSelectAll(object sender, EventArgs args)
        {
            storeVaults.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, true);
                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            storeVaults.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, false);
                return false;
            });
        }

        /// <summary>
        /// args.Path is the row path string from the toggle signal. Unresolvable paths and non-bool
        /// values are ignored. Only the flag flips, and the entity is not changed until Save.
        /// </summary>
        private void OnToggleHasAccess(object sender, ToggledArgs args)
        {
            Gtk.TreeIter iter;

            if (!storeVaults.GetIterFromString(out iter, args.Path))
            {
                return;
            }

            if (!(storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS) is bool originalValue))
            {
                return;
            }

            storeVaults.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, !originalValue);
        }

        #endregion
    }
}

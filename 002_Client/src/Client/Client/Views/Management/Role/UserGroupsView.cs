/*
 * Lists security roles in a searchable, name-sorted tree view and opens dialogs to add, edit,
 * assign users to, or delete the selected role. Roles fetched from the security manager are kept
 * in userGroupsList and copied into storeUserGroups. The store is filtered against the search text
 * by filteredModel and sorted by name through sortedModel. After a dialog is saved, the handlers
 * emit the refresh button's click. RefreshUserGroups reloads the store and tries to reselect the
 * previously selected role by its id, because clearing the store loses the selection.
 */
using Client.Helpers;
using Client.Windows.Management.Role;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using Builder = Gtk.Builder;
using UI = Gtk.Builder.ObjectAttribute;
using Widget = Gtk.Widget;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Management.Role
{
    public class UserGroupsView : Box
    {
        /// <summary>
        /// Store column 1 holds UserSecurity.Name, which is the sort key; column 3 holds the
        /// RoleEntity itself.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 1;

        private const int MODEL_ITEM_COLUMN_ID = 3;

        #region Components

        [UI] private readonly Entry txtSearch = null;

        [UI] private readonly Button butEdit = null;
        [UI] private readonly Button butAssign = null;
        [UI] private readonly Button butDelete = null;
        [UI] private readonly Button butRefresh = null;

        [UI] private readonly TreeView tvUserGroups = null;
        [UI] private readonly TreeModelFilter filteredModel = null;
        [UI] private readonly TreeModelSort sortedModel = null;
        [UI] private readonly ListStore storeUserGroups = null;
        #endregion

        /// <summary>
        /// The roles last fetched from the manager. A refresh with useCache true and forceRefresh
        /// false rebuilds the store from this list without asking the manager again.
        /// </summary>
        private readonly List<RoleEntity> userGroupsList = new List<RoleEntity>();
        private readonly ISecurityManager manager;

        public UserGroupsView(ISecurityManager manager) : this(manager, BuilderHelper.CreateBuilder())
        {
        }

        private UserGroupsView(ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.manager = manager;

            // Hides rows without an entity. Other rows match case-insensitively on either the role
            // name or the account's full name; an empty search shows every row, because every
            // string contains "".
            filteredModel.VisibleFunc = (model, iter) =>
            {
                var entity = model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as RoleEntity;

                if (entity == null)
                {
                    return false;
                }

                return entity.UserSecurity.Name.ToLower().Contains(txtSearch.Text.ToLower()) ||
                       entity.UserAccount.FullName.ToLower().Contains(txtSearch.Text.ToLower());
            };

            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            // With forceRefresh false the connection cache is kept, but roles are still fetched
            // because useCache is false.
            RefreshUserGroups(false);

            if (tvUserGroups.Model.GetIterFirst(out var iter))
            {
                tvUserGroups.Selection.SelectIter(iter);
            }
        }

        private RoleEntity CurrentUserGroup
        {
            get
            {
                // Returns null when no row is selected, which every action handler checks before
                // opening a dialog.
                if (!tvUserGroups.Selection.GetSelected(out var model, out var iter))
                {
                    return null;
                }


                return model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as RoleEntity;
            }
        }

        private string CurrentUserGroupId
        {
            get => this.CurrentUserGroup?.UserSecurity.ID.ToString();
            // Selects the first row whose role id matches the value, ignoring case. Returning true
            // ends the Foreach walk; a null or empty value changes nothing, and an unmatched id
            // leaves the selection as it is.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                tvUserGroups.Model.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is RoleEntity item))
                    {
                        return false;
                    }

                    if (!string.Equals(item.UserSecurity.ID.ToString(), value,
                        StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }

                    tvUserGroups.Selection.SelectIter(iter);

                    return true;
                });
            }
        }

        /// <summary>
        /// An error shows a message and returns false. Added and Updated results are logged through
        /// the manager; any other result returns true without logging.
        /// </summary>
        private bool ProcessSaveRole(RoleEntity userGroup, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Error:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveRole);
                    return false;
            }

            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Added:
                    this.manager.LogRoleAdded(userGroup);
                    break;

                case SaveDataRowResult.Updated:
                    this.manager.LogRoleEdited(userGroup);
                    break;
            }

            return true;
        }

        private void RefreshUserGroups(bool forceRefresh, bool useCache = false)
        {
            // Nothing is loaded if the user lacks the Manage right or roles are managed through
            // the web UI.
            if (!SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.Manage) ||
                DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.Role))
            {
                return;
            }

            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            // The selected id is read before the store is cleared, since clearing the store drops
            // the selection.
            var currentUserGroupId = this.CurrentUserGroupId.ToGuid();
            if (forceRefresh || !useCache)
            {
                userGroupsList.Clear();
                userGroupsList.AddRange(this.manager.GetAllRoles(true, true));
            }

            storeUserGroups.Clear();
            this.userGroupsList.ForEach(item =>
            {
                storeUserGroups.AppendValues(item.SmallImage.ToPixbuf(), item.UserSecurity.Name,
                    item.UserAccount.FullName, item);
            });

            filteredModel.Refilter();
            // Reselects the earlier role if it is still listed and visible through the filter.
            this.CurrentUserGroupId = currentUserGroupId.ToString();
        }

        #region Events

        /// <summary>
        /// Blocked when the data source subscription has expired. The new role starts with a
        /// serialized CustomSecurity(false) and no group infos, and on OK it is saved, logged,
        /// refreshed and then selected.
        /// </summary>
        private void OnAdd([CanBeNull] object sender, EventArgs args)
        {
            if (this.manager.IsDataSourceExpired)
            {
                UIService.ShowExpiredSubscriptionMessage();
                return;
            }

            var userGroup = RoleEntity.Create() ;
            userGroup.UserSecurity.CustomSecurity = SerializationManager.SaveObjectToString(new CustomSecurity(false));

            var userGroupInfoWindow = new RoleInfoWindow(userGroup, new Guid[0], this.manager);
            try
            {
                if (userGroupInfoWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var result = this.manager.SaveRole(userGroup, userGroupInfoWindow.UserGroupInfos);
                ProcessSaveRole(userGroup, result);
                butRefresh.Click();
                
                // Selecting comes after the refresh so the newly saved row already exists in the
                // model.
                this.CurrentUserGroupId = userGroup.UserSecurity.ID.ToString();
            }
            finally
            {
                // The dialog is destroyed on every path out of the try block, including Cancel and
                // the early return.
                userGroupInfoWindow.Destroy();
            }
        }

        private void OnEdit([CanBeNull] object sender, EventArgs args)
        {
            var role = CurrentUserGroup;
            if (role == null)
            {
                return;
            }

            // The dialog is given the role's current group infos from the manager, and the edited
            // set replaces them when SaveRole is called.
            var userGroupInfoWindow =
                new RoleInfoWindow(role, this.manager.GetUserGroupInfos(role.UserSecurity.ID), this.manager);
            try
            {
                if (userGroupInfoWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var result = this.manager.SaveRole(role, userGroupInfoWindow.UserGroupInfos);
                ProcessSaveRole(role, result);
                butRefresh.Click();
            }
            finally
            {
                userGroupInfoWindow.Destroy();
            }
        }

        private void OnAssign([CanBeNull] object sender, EventArgs args)
        {
            var role = CurrentUserGroup;
            if (role == null)
            {
                return;
            }

            // The store is refreshed only when the assign dialog closes with OK.
            var userAssignInfoWindow = new RoleInfoAssignWindow(this.manager, role);
            try
            {
                if (userAssignInfoWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                butRefresh.Click();
            }
            finally
            {
                userAssignInfoWindow.Destroy();
            }
        }

        private void OnDelete([CanBeNull] object sender, EventArgs args)
        {
            var role = CurrentUserGroup;
            if (role == null)
            {
                return;
            }

            var result =
                UIService.ShowYesNoQuestionMessage(string.Format(
                    MsgResources
                        .DoYouReallyWantToDeleteTheRoleX,
                    role.UserSecurity.Name));
            // Any answer other than Yes leaves the role untouched.
            if (result != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            // The deletion is logged only when DeleteRole reports success. The list is then
            // refreshed in any case and the first row is selected.
            if (this.manager.DeleteRole(role))
            {
                this.manager.LogRoleDeleted(role);
            }

            this.userGroupsList.Remove(role);
            RefreshUserGroups(true);

            if (tvUserGroups.Model.GetIterFirst(out var iter))
            {
                tvUserGroups.Selection.SelectIter(iter);
            }
        }

        private void OnRefresh([CanBeNull] object sender, [CanBeNull] EventArgs args)
        {
            RefreshUserGroups(true);
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Editing on double-click or Enter needs a current selection.
            if (!tvUserGroups.Selection.GetSelected(out _))
            {
                return;
            }

            this.OnEdit(sender, args);
        }

        private void OnFilterTextChanged([CanBeNull] object sender, EventArgs args)
        {
            filteredModel.Refilter();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Edit, assign and delete are enabled only while a row is selected.
            butDelete.Sensitive = butAssign.Sensitive = butEdit.Sensitive =
                this.tvUserGroups.Selection.GetSelected(out _);
        }

        #endregion
    }
}

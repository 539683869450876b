/*
 * Shows the data source's users in a searchable, sortable list and drives the add, duplicate,
 * edit, batch edit, delete, rename, password, login-email, SQL login fix and report actions on the
 * selected rows. Rows flow from ISecurityManager.GetAllUsers into storeUsers, then through
 * filteredModel (search text) and sortedModel (column sorting) to tvUserList, so selections are
 * always read back as sortedModel rows. Each row's last column holds the UserEntity itself, and
 * every action works from that entity rather than from the displayed text. Actions that change
 * data end with RefreshUsers, which reloads the store and restores the previous selection by user
 * ID. Selection changes call SetControlStates, which enables or hides buttons based on the
 * selected users and whether the logged-in user is an administrator.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Gtk;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Windows.Management.User;
using static Daldevel.RemoteDesktopManager.Business.DataSources.SecuritySubDataSource;
using Daldevel.RemoteDesktopManager;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Management.User
{
    public class UsersView : Gtk.Box
    {
        /// <summary>
        /// The builder-bound widgets below start as null and are set by builder.Autoconnect in the
        /// constructor, so none of them may be touched before that call.
        /// </summary>
        [Builder.ObjectAttribute] private readonly Entry txtSearch = null;
        [Builder.ObjectAttribute] private readonly Button butAddUser = null;
        [Builder.ObjectAttribute] private readonly Button butDuplicateUser = null;
        [Builder.ObjectAttribute] private readonly Button butEditUser = null;
        [Builder.ObjectAttribute] private readonly Button butBatchEditUser = null;
        [Builder.ObjectAttribute] private readonly Button butDeleteUser = null;
        [Builder.ObjectAttribute] private readonly Button butRenameLogin = null;
        [Builder.ObjectAttribute] private readonly Button butChangePassword = null;
        [Builder.ObjectAttribute] private readonly Button butCopyEmailToLoginEmail = null;
        [Builder.ObjectAttribute] private readonly Button butFixSqlLogin = null;
        [Builder.ObjectAttribute] private readonly Button butUserActivityReport = null;
        [Builder.ObjectAttribute] private readonly Button butSQLPermissions = null;
        [Builder.ObjectAttribute] private readonly Button butRefreshUser = null;
        [Builder.ObjectAttribute] private readonly TreeView tvUserList = null;
        /// <summary>
        /// SelectUser converts filteredModel iters to child iters and reads storeUsers with them,
        /// so it relies on storeUsers being this filter's child model.
        /// </summary>
        [Builder.ObjectAttribute] private readonly TreeModelFilter filteredModel = null;
        [Builder.ObjectAttribute] private readonly ListStore storeUsers = null;

        /// <summary>
        /// Wraps filteredModel and is the model actually attached to tvUserList, so selected paths
        /// and iters from the tree view refer to this sorted layer.
        /// </summary>
        private readonly TreeModelSort sortedModel;

        private readonly ISecurityManager manager;
        /// <summary>
        /// Lazily filled cache behind CurrentLoggedUser; stays null until that property is first
        /// read.
        /// </summary>
        private UserEntity currentLoggedUser;

        /// <summary>
        /// Column indexes into storeUsers. They must match the value order passed to AppendValues
        /// in RefreshUsers, where column 11 is the UserEntity and columns 9 and 10 are icon-or-null
        /// flags.
        /// </summary>
        private const int MODEL_LOGIN_COLUMN_ID = 1;
        private const int MODEL_HAS_SPECIFIC_SETTINGS_COLUMN_ID = 9;
        private const int MODEL_HAS_USER_VAULT_COLUMN_ID = 10;
        private const int MODEL_ITEM_COLUMN_ID = 11;

        public UsersView(ISecurityManager manager) : this(manager, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// Order matters: Autoconnect and Translate must run before the fields are used, the filter
        /// must be in place before the sorted model is built over it, and the initial RefreshUsers
        /// fills the store before SelectFirstUser looks for a row.
        /// </summary>
        private UsersView(ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.manager = manager;

            // Case-insensitive substring match against login, full name, server user type, user
            // type, department and email. An empty search box matches every row that has an
            // entity, because Contains("") is true. Rows without a UserEntity in column 11 are
            // always hidden.
            this.filteredModel.VisibleFunc = (model, iter) =>
            {
                string filter = this.txtSearch.Text.ToUpper();

                if (!(model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is UserEntity userInfo))
                {
                    return false;
                }

                return userInfo.UserSecurity.Name.ToUpper().Contains(filter)
                    || userInfo.UserAccount.FullName.ToUpper().Contains(filter)
                    || userInfo.UserSecurity.ServerUserTypeString.ToUpper().Contains(filter)
                    || userInfo.UserSecurity.UserTypeString.ToUpper().Contains(filter)
                    || userInfo.UserProfile.Department.ToUpper().Contains(filter)
                    || userInfo.UserAccount.Email.ToUpper().Contains(filter);
            };

            this.sortedModel = new TreeModelSort(this.filteredModel);

            this.tvUserList.Model = this.sortedModel;
            // The list opens sorted by login name ascending.
            this.sortedModel.SetSortColumnId(MODEL_LOGIN_COLUMN_ID, SortType.Ascending);
            // Columns 9 and 10 hold only an icon or null, so these sort functions compare the
            // entity's flags instead. They compare iter2 against iter1, which reverses bool
            // ordering: with iter1 true and iter2 false, false.CompareTo(true) is -1, so in
            // ascending order users with the flag set come first.
            this.sortedModel.SetSortFunc(MODEL_HAS_SPECIFIC_SETTINGS_COLUMN_ID, (model, iter1, iter2) => ((model.GetValue(iter2, MODEL_ITEM_COLUMN_ID) as UserEntity)?.UserAccount.HasSpecificSettings ?? false).CompareTo((model.GetValue(iter1, MODEL_ITEM_COLUMN_ID) as UserEntity)?.UserAccount.HasSpecificSettings ?? false));
            this.sortedModel.SetSortFunc(MODEL_HAS_USER_VAULT_COLUMN_ID, (model, iter1, iter2) => ((model.GetValue(iter2, MODEL_ITEM_COLUMN_ID) as UserEntity)?.UserAccount.HasPrivateVault ?? false).CompareTo((model.GetValue(iter1, MODEL_ITEM_COLUMN_ID) as UserEntity)?.UserAccount.HasPrivateVault ?? false));
            RefreshUsers(true, false);

            SelectFirstUser();
        }

        /// <summary>
        /// Renaming is allowed only for a selected user whose server user type is not assumed and
        /// who is either not tied to a server login, or is a SQL Server login without integrated
        /// security.
        /// </summary>
        private bool CanRenameCurrentUser
        {
            get
            {
                UserEntity user = CurrentUser;
                return user != null
                    && !user.UserSecurity.IsServerUserTypeAssumed
                    && (user.UserSecurity.ServerUserType == ServerUserType.None
                        || user.UserSecurity.ServerUserType == ServerUserType.SQLServer &&
                            !user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity);
            }
        }

        /// <summary>
        /// First entry of CurrentUsers, or null when nothing usable is selected.
        /// </summary>
        private UserEntity CurrentUser
        {
            get
            {
                UserEntity[] users = CurrentUsers;
                return !users.IsEmpty() ? users[0] : null;
            }
        }

        /// <summary>
        /// Collects the UserEntity of every selected row; paths come from the sorted model attached
        /// to the tree view. Rows whose iter can't be resolved or whose entity column isn't a
        /// UserEntity are skipped, and an empty selection yields an empty array, never null.
        /// </summary>
        private UserEntity[] CurrentUsers
        {
            get
            {
                TreePath[] paths = this.tvUserList.Selection.GetSelectedRows();

                if (paths.IsEmpty())
                {
                    return new UserEntity[0];
                }

                List<UserEntity> users = new List<UserEntity>();

                foreach (TreePath path in paths)
                {
                    if (this.tvUserList.Model.GetIter(out TreeIter iter, path))
                    {
                        if (this.tvUserList.Model.GetValue(iter, MODEL_ITEM_COLUMN_ID) is UserEntity userInfo)
                        {
                            users.Add(userInfo);
                        }
                    }
                }

                return users.ToArray();
            }
        }

        private UserEntity CurrentLoggedUser
        {
            get
            {
                // Cached on first successful read; if GetCurrentLoggedInUser returns null, the
                // lookup is retried on the next access.
                if (this.currentLoggedUser is null)
                {
                    this.currentLoggedUser = SecurityManager.GetCurrentLoggedInUser();
                }

                return this.currentLoggedUser;
            }
        }

        /// <summary>
        /// True when at least one selected user passes CanFixSqlLogin, so a mixed selection still
        /// counts.
        /// </summary>
        private bool FixSqlLoginVisible
        {
            get
            {
                UserEntity[] users = CurrentUsers;
                return !users.IsNullOrEmpty() && users.Any(CanFixSqlLogin);
            }
        }

        /// <summary>
        /// Requires the Permissions right and that the web UI is not supported for
        /// SecurityManagementOpenMode.None; RefreshUsers loads nothing when this is false.
        /// </summary>
        private bool HasUserAccess =>
            SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.Permissions)
                && !DataSourceManager.IsWebUISupported(SecurityManagementOpenMode.None);

        /// <summary>
        /// Creates a user either from the first user template (or a default template when none
        /// exist) or as a copy of userToDuplicate, then shows the editor. The maximum-user and
        /// expired-subscription checks stop before any window opens. Cancelling returns without
        /// refreshing the list.
        /// </summary>
        private void AddUser(UserEntity userToDuplicate = null)
        {
            if (this.manager.IsMaximumUserReached)
            {
                UIManager.ShowMessage(MsgResources.YouHaveReachedTheMaximumUserCount);
                return;
            }

            if (this.manager.IsDataSourceExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            UserEntity userToAdd = UserEntity.Create();

            if (userToDuplicate is null)
            {
                UserInfoTemplate template = this.manager.GetUserTemplates().FirstOrDefault();

                if (template is null)
                {
                    template = new UserInfoTemplate();
                }

                ApplyTemplate(ref userToAdd, template);
            }
            else
            {
                userToAdd = DuplicateUser(userToDuplicate);
            }

            // true marks the window as creating a new user, and the empty Guid array means no
            // group memberships are preselected.
            UserInfoWindow userInfoWindow = new UserInfoWindow(userToAdd, true, new Guid[0], this.manager);
            SaveDataRowResult saveResult = SaveDataRowResult.None;

            while (saveResult == SaveDataRowResult.None)
            {
                try
                {
                    ResponseType response = (ResponseType)userInfoWindow.Run();

                    if (response != ResponseType.Ok)
                    {
                        return;
                    }
                    // Auto-assigned licenses are attached to the new user when the license is
                    // valid and is either not expired or not a subscription. Example: a valid,
                    // expired, auto-assigned subscription is left out, while a valid, expired,
                    // auto-assigned non-subscription license is included.
                    if (this.manager.IsLicensesSupported)
                    {
                        var serialz = this.manager.GetLicenses().Where(l =>
                        {
                            if (l.IsValid)
                            {
                                if (!l.IsExpired || !l.IsSubscription)
                                {
                                    return l.IsAutoAssigned;
                                }
                            }
                            return false;
                        }).Select(l => new UserSerial(l.Serial)).ToArray();
                        if (!serialz.IsNullOrEmpty())
                        {
                            userToAdd.UserSecurity.SaveSerials(serialz);
                        }

                    }
                    // The second argument is false here, for a new user, and true in the edit
                    // paths. The password, SQL login creation choice and group memberships all
                    // come from the editor window.
                    saveResult = this.manager.SaveUser(userToAdd, false, userInfoWindow.Password, new SaveUserInfoAdvancedCustomData(userInfoWindow.CreateSQLServerLogin, userInfoWindow.IntegratedSecurity), userInfoWindow.UserGroupInfos, SaveUserElement.All);

                    ProcessSaveUser(userToAdd, saveResult);
                }
                finally
                {
                    userInfoWindow.Destroy();
                }
            }

            RefreshUsers(true, false);
        }

        /// <summary>
        /// Starts from a clone of the template's custom security, or a new CustomSecurity when the
        /// template has none, then adjusts it by user type. The result is stored on the user as
        /// XML, together with the template's licence type.
        /// </summary>
        private void ApplyTemplate(ref UserEntity user, UserInfoTemplate template)
        {
            CustomSecurity customSecurity = new CustomSecurity();
            if (template.CustomSecurity != null)
            {
                customSecurity = template.CustomSecurity.Clone();
            }

            switch (template.UserType)
            {
            // Standard users get add, edit and delete rights, may move entries and are allowed to
            // add in the root.
            case UserType.Standard:
                user.UserSecurity.CanAdd = true;
                user.UserSecurity.CanDelete = true;
                user.UserSecurity.CanEdit = true;
                customSecurity.DenyAddInRoot = false;
                customSecurity.CanMove = true;
                break;

            case UserType.Administrator:
                user.UserSecurity.IsAdministrator = true;
                break;

            // Restricted users keep the defaults of the new entity and the template's custom
            // security unchanged.
            case UserType.Restricted:
                break;
            }

            user.UserSecurity.CustomSecurity = customSecurity.ToXml();
            user.UserSecurity.UserLicenceType = template.UserLicenceType;
        }

        /// <summary>
        /// Eligible users are SQL Server or SQL Server Azure logins whose server user type is not
        /// assumed. When the logged-in user is a contained database user, only contained database
        /// users qualify. Example: a logged-in contained user and a non-contained target gives
        /// false. A null logged-in user disqualifies every target.
        /// </summary>
        private bool CanFixSqlLogin(UserEntity user)
        {
            if (user is null)
            {
                return false;
            }

            if (user.UserSecurity.IsServerUserTypeAssumed)
            {
                return false;
            }

            if (user.UserSecurity.ServerUserType != ServerUserType.SQLServer && user.UserSecurity.ServerUserType != ServerUserType.SQLServerAzure)
            {
                return false;
            }

            UserEntity currentLoggedUser = CurrentLoggedUser;

            if (currentLoggedUser is null)
            {
                return false;
            }

            return !currentLoggedUser.UserSecurity.GetCustomSecurityObject().ContainedDatabaseUser
                    || user.UserSecurity.GetCustomSecurityObject().ContainedDatabaseUser;
        }

        /// <summary>
        /// Copies roles, role groups, permission flags, authentication and user types, licence
        /// type, custom security, access flags and repositories onto a fresh entity. Name, account
        /// details and profile are not copied, so the editor opens with those empty.
        /// </summary>
        private UserEntity DuplicateUser(UserEntity userToDuplicate)
        {
            UserEntity userToAdd = UserEntity.Create();

            userToAdd.Roles = userToDuplicate.Roles;
            userToAdd.RoleGroups = userToDuplicate.RoleGroups;

            userToAdd.UserSecurity.IsAdministrator = userToDuplicate.UserSecurity.IsAdministrator;
            userToAdd.UserSecurity.CanAdd = userToDuplicate.UserSecurity.CanAdd;
            userToAdd.UserSecurity.CanDelete = userToDuplicate.UserSecurity.CanDelete;
            userToAdd.UserSecurity.CanEdit = userToDuplicate.UserSecurity.CanEdit;
            userToAdd.UserSecurity.AuthenticationType = userToDuplicate.UserSecurity.AuthenticationType;
            userToAdd.UserSecurity.UserType = userToDuplicate.UserSecurity.UserType;
            userToAdd.UserSecurity.UserLicenceType = userToDuplicate.UserSecurity.UserLicenceType;
            userToAdd.UserSecurity.CustomSecurity = userToDuplicate.UserSecurity.CustomSecurity;

            userToAdd.UserSecurity.HasAccessCli = userToDuplicate.UserSecurity.HasAccessCli;
            userToAdd.UserSecurity.HasAccessLauncher = userToDuplicate.UserSecurity.HasAccessLauncher;
            userToAdd.UserSecurity.HasAccessRDM = userToDuplicate.UserSecurity.HasAccessRDM;
            userToAdd.UserSecurity.HasAccessWeb = userToDuplicate.UserSecurity.HasAccessWeb;
            userToAdd.UserSecurity.HasAccessWebLogin = userToDuplicate.UserSecurity.HasAccessWebLogin;

            userToAdd.UserSecurity.Repositories = userToDuplicate.UserSecurity.Repositories;

            return userToAdd;
        }

        /// <summary>
        /// Refiltering can hide the selected row, and in that case the first visible row is
        /// selected so the button states keep a target.
        /// </summary>
        private void FilterUsers()
        {
            this.filteredModel.Refilter();

            if (!IsUserSelected())
            {
                SelectFirstUser();
            }
        }

        private bool IsUserSelected()
        {
            return this.tvUserList.Selection.CountSelectedRows() > 0;
        }

        /// <summary>
        /// None is treated as a failed save and shows an error. Added and Updated are written to
        /// the user log, and any other result is ignored.
        /// </summary>
        private void ProcessSaveUser(UserEntity user, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
            case SaveDataRowResult.None:
                UIManager.ShowErrorMessage(MsgResources.UnableToSaveUser);
                return;

            case SaveDataRowResult.Added:
                this.manager.LogUserAdded(user);
                break;

            case SaveDataRowResult.Updated:
                this.manager.LogUserEdited(user);
                break;
            }
        }

        /// <summary>
        /// forceRefresh resets the connection cache and reloads. With forceRefresh false, the store
        /// is reloaded unless useCache is true, in which case only the selection is restored. Every
        /// call site in this class passes (true, false).
        /// </summary>
        private void RefreshUsers(bool forceRefresh, bool useCache = false)
        {
            if (!HasUserAccess)
            {
                return;
            }

            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            // Captured before the store is cleared, because clearing drops the selection.
            UserEntity currentUser = CurrentUser;

            if (forceRefresh || !useCache)
            {
                this.storeUsers.Clear();

                foreach (UserEntity user in this.manager.GetAllUsers(false))
                {
                    // Values must follow the column constants: index 1 is the login, 9 and 10 are
                    // a success icon or null for specific settings and private vault, and 11 is
                    // the entity that filtering, sorting and selection read.
                    this.storeUsers.AppendValues(
                        user.SmallImage.ToPixbuf(),
                        user.UserSecurity.Name,
                        user.UserAccount.FullName,
                        user.UserAccount.Email,
                        user.UserSecurity.ServerUserTypeString,
                        user.UserSecurity.UserTypeString,
                        user.UserSecurity.RepositoryNames,
                        user.UserSecurity.RoleNames,
                        user.UserProfile.Department,
                        user.UserAccount.HasSpecificSettings ? ImageResources.StatusSuccessSmall.ToPixbuf() : null,
                        user.UserAccount.HasPrivateVault ? ImageResources.StatusSuccessSmall.ToPixbuf() : null,
                        user);
                }
            }

            // Restores the earlier selection by ID, or falls back to the first row when nothing
            // was selected before.
            if (currentUser != null)
            {
                SelectUser(currentUser);
            }
            else
            {
                SelectFirstUser();
            }
        }

        /// <summary>
        /// Walks the filtered rows and matches users by ID. For each row it converts the iter down
        /// to a storeUsers iter to read the entity, and up to a sortedModel iter to select and
        /// scroll in the tree view. Returning true stops Foreach at the first match, and a user
        /// hidden by the filter is never found.
        /// </summary>
        private void SelectUser(UserEntity userToSelect)
        {
            if (userToSelect is null)
            {
                return;
            }

            this.filteredModel.Foreach((model, path, iter) =>
            {
                TreeIter childIter = this.filteredModel.ConvertIterToChildIter(iter);
                TreeIter storeIter = new TreeIter();

                this.sortedModel.ConvertChildIterToIter(ref storeIter, iter);

                if (!(this.storeUsers.GetValue(childIter, MODEL_ITEM_COLUMN_ID) is UserEntity user))
                {
                    return false;
                }

                if (user.ID == userToSelect.ID)
                {
                    this.tvUserList.Selection.SelectIter(storeIter);
                    this.tvUserList.ScrollToCell(this.sortedModel.GetPath(storeIter), null, true, 0, 0);

                    return true;
                }

                return false;
            });
        }

        /// <summary>
        /// Selects the first row of the tree view's model, that is the first visible row in sort
        /// order; does nothing when the list is empty.
        /// </summary>
        private void SelectFirstUser()
        {
            if (this.tvUserList.Model.GetIterFirst(out TreeIter iter))
            {
                this.tvUserList.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// A recurring rule: only administrators may act on administrator accounts. Single-user
        /// actions also require exactly one selected row.
        /// </summary>
        private void SetControlStates()
        {
            UserEntity user = CurrentUser;
            int selectedUsersCount = CurrentUsers.Length;

            // Besides the rules above, users cannot delete their own account, compared by security
            // ID.
            this.butDeleteUser.Sensitive = user != null
                && selectedUsersCount == 1
                && (SecurityManager.IsAdministrator || !user.UserSecurity.IsAdministrator)
                && user.UserSecurity.ID != SecurityManager.UserInfoID;

            this.butEditUser.Sensitive = user != null && selectedUsersCount == 1 && (SecurityManager.IsAdministrator || !user.UserSecurity.IsAdministrator);

            // Uses All, which is true for an empty selection, but the button is only shown when
            // more than one user is selected.
            bool canBatchEditUser = CurrentUsers.All(c => SecurityManager.IsAdministrator || !c.UserSecurity.IsAdministrator);
            this.butBatchEditUser.Visible = selectedUsersCount > 1;
            this.butBatchEditUser.Sensitive = canBatchEditUser;


            this.butRenameLogin.Sensitive = this.manager.IsUserRenameSupported
                && selectedUsersCount == 1
                && CanRenameCurrentUser
                && (SecurityManager.IsAdministrator || (user != null && !user.UserSecurity.IsAdministrator));

            // Visibility changes only for a CurrentDataSourceSecurityManager; with other managers
            // the button keeps its current visibility, while its sensitivity below is still
            // updated.
            if (this.manager is CurrentDataSourceSecurityManager currentManager)
            {
                this.butCopyEmailToLoginEmail.Visible = currentManager.IsLoginEmailSupported;
            }

            // Only Windows-type server users can have their email copied to the login email.
            this.butCopyEmailToLoginEmail.Sensitive = selectedUsersCount == 1
                && user != null
                && user.UserSecurity.ServerUserType == ServerUserType.Windows
                && (SecurityManager.IsAdministrator || !user.UserSecurity.IsAdministrator);
            // Shown only for users tied to some server login type, and only when the manager
            // supports SQL permissions.
            this.butSQLPermissions.Visible = this.manager.IsSQLPermissionsForUserSupported && user != null && user.UserSecurity.ServerUserType != ServerUserType.None;
            this.butChangePassword.Visible = this.manager.IsResetPasswordAllowed;
            // Same login-type rules as CanRenameCurrentUser, except that the SQL Server login
            // named "sa" (any case) is excluded.
            this.butChangePassword.Sensitive = user != null
                && selectedUsersCount == 1
                && !user.UserSecurity.IsServerUserTypeAssumed
                && (user.UserSecurity.ServerUserType == ServerUserType.None
                    || user.UserSecurity.ServerUserType == ServerUserType.SQLServer
                        && !user.UserSecurity.GetCustomSecurityObject().IntegratedSecurity
                        && !user.UserSecurity.Name.Equals("sa", StringComparison.OrdinalIgnoreCase))
                && (SecurityManager.IsAdministrator || !user.UserSecurity.IsAdministrator);

            this.butDuplicateUser.Sensitive = user != null && selectedUsersCount == 1;
            this.butUserActivityReport.Sensitive = selectedUsersCount == 1 && user != null;
        }

        private void OnAddUser(object sender, EventArgs args)
        {
            AddUser();
        }

        private void OnDuplicateUser(object sender, EventArgs args)
        {
            AddUser(CurrentUser);
        }

        private void OnEditUser(object sender, EventArgs args)
        {
            // Cancelling returns from inside the try, so the window is still destroyed but the
            // list is not refreshed.
            UserEntity userToEdit = CurrentUser;
            if (userToEdit == null)
            {
                return;
            }

            // Work on clone to not alter the user info if user cancel
            userToEdit = (UserEntity)userToEdit.Clone();
            Guid userInfoID = userToEdit.UserSecurity.ID;

            // false marks this as an edit, and the user's current group memberships are passed so
            // the window can show them.
            UserInfoWindow userInfoWindow = new UserInfoWindow(userToEdit, false, this.manager.GetUserGroupInfos(userInfoID, false), this.manager);

            try
            {
                ResponseType response = (ResponseType)userInfoWindow.Run();

                if (response != ResponseType.Ok)
                {
                    return;
                }

                SaveDataRowResult result = this.manager.SaveUser(userToEdit, true, null, new SaveUserInfoAdvancedCustomData(userInfoWindow.CreateSQLServerLogin, userInfoWindow.IntegratedSecurity), userInfoWindow.UserGroupInfos, SaveUserElement.All);

                ProcessSaveUser(userToEdit, result);
            }
            finally
            {
                userInfoWindow.Destroy();
            }

            RefreshUsers(true, false);
        }

        private void OnBatchEditUsers(object sender, EventArgs args)
        {
            // The window returns the users it changed in ChangedUsers, and only those are saved.
            UserEntity[] users = CurrentUsers;

            if (users.Length == 0)
            {
                return;
            }

            UserInfoBatchEditWindow batchEditWindow = new UserInfoBatchEditWindow(users, this.manager);

            try
            {
                ResponseType response = (ResponseType)batchEditWindow.Run();

                if (response != ResponseType.Ok)
                {
                    return;
                }

                // All saves run inside this using scope, so the disabler is disposed after the
                // last save even if one throws.
                using (UserSaveFailedCommandsDisabler saveControlDisabler = new UserSaveFailedCommandsDisabler())
                {
                    batchEditWindow.ChangedUsers.ForEach(userInfo =>
                    {
                        // The administrator rule is checked again for each changed user at save
                        // time. Group memberships are re-read from the manager because the batch
                        // window does not supply them.
                        if (SecurityManager.IsAdministrator || !userInfo.UserSecurity.IsAdministrator)
                        {
                            SaveDataRowResult result = this.manager.SaveUser(userInfo, true, null, new SaveUserInfoAdvancedCustomData(false, false), this.manager.GetUserGroupInfos(userInfo.UserSecurity.ID, true), SaveUserElement.All);

                            ProcessSaveUser(userInfo, result);
                        }

                    });
                }
            }
            finally
            {
                batchEditWindow.Destroy();
            }

            RefreshUsers(true, false);
        }

        private void OnDeleteUser(object sender, EventArgs args)
        {
            var user = CurrentUser;

            if (user is null)
            {
                return;
            }

            if (UIManager.ShowYesNoQuestionMessage(String.Format(MsgResources.DoYouReallyWantToDeleteTheUserX, user.UserSecurity.Name)) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            // The deletion is logged only when DeleteUser reports success; the list is refreshed
            // either way.
            if (this.manager.DeleteUser(user))
            {
                this.manager.LogUserDeleted(user);
            }

            RefreshUsers(true, false);
        }

        private void OnRenameLogin(object sender, EventArgs args)
        {
            UserEntity user = CurrentUser;
            string oldUserName = user.UserSecurity.Name;
            NewNameWindow window = new NewNameWindow
            {
                HeaderTitle = UIResources.FrmRenameUser_WizardTitle,
                HeaderImage = ImageResources.RibbonRenameLarge.ToPixbuf(),
                Label = UIResources.lblNewName + ":",
                OldName = oldUserName
            };

            try
            {
                ResponseType response = (ResponseType)window.Run();

                if (response != ResponseType.Ok)
                {
                    return;
                }

                // The new name is set on the entity before the update call, and the old name is
                // restored if UpdateUserName fails, so the in-memory entity keeps the stored name.
                user.UserSecurity.Name = window.NewName;

                if (!this.manager.UpdateUserName(user))
                {
                    user.UserSecurity.Name = oldUserName;

                    UIManager.ShowErrorMessage(MsgResources.AnErrorOccuredUnableToUpdateTheUserName);
                }
            }
            finally
            {
                window.Destroy();
            }

            RefreshUsers(true, false);
        }

        private void OnChangePassword(object sender, EventArgs args)
        {
            // The window is told whether the user has no server login type. CurrentUser is read
            // again when the reset runs.
            ResetPasswordWindow window = new ResetPasswordWindow(CurrentUser.UserSecurity.ServerUserType == ServerUserType.None)
            {
                HeaderTitle = UIResources.FrmResetPassword_WizardTitle,
                HeaderImage = (Gdk.Pixbuf)ImageResources.RibbonChangePasswordLarge
            };

            try
            {
                ResponseType response = (ResponseType)window.Run();

                if (response != ResponseType.Ok)
                {
                    return;
                }

                // A false result from ResetPassword shows an error; the list is refreshed either
                // way unless the dialog was cancelled.
                if (!this.manager.ResetPassword(CurrentUser, window.NewPassword))
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToChangeTheUserPassword);
                }
            }
            finally
            {
                window.Destroy();
            }

            RefreshUsers(true, false);
        }

        private void OnCopyEmailToLogin(object sender, EventArgs args)
        {
            UserEntity user = CurrentUser;

            if (user is null)
            {
                return;
            }

            // Overwrites the login email with the account email and saves the whole user, with
            // group memberships re-read from the manager.
            user.UserSecurity.LoginEmail = user.UserAccount.Email;
            SaveDataRowResult saveResult = this.manager.SaveUser(user, true, null, new SaveUserInfoAdvancedCustomData(false, false), this.manager.GetUserGroupInfos(user.UserSecurity.ID, true), SaveUserElement.All);

            ProcessSaveUser(user, saveResult);

            RefreshUsers(true, false);
        }

        private void OnFixSqlLogin(object sender, EventArgs args)
        {
            if (!this.manager.IsFixSqlLoginSupported)
            {
                return;
            }

            var users = CurrentUsers;

            if (users.IsNullOrEmpty())
            {
                return;
            }

            // Ineligible users are dropped silently, so the Done message can appear even when
            // nothing was fixed.
            users = users.Where(CanFixSqlLogin).ToArray();

            // The wait indicator is shown only for more than one login, and the matching check in
            // finally hides it even if a fix throws.
            if (users.Length > 1)
            {
                UIManager.ShowWaitProgress("Fixing SQL logins...");
            }

            try
            {
                foreach (UserEntity user in users)
                {
                    this.manager.FixSqlLogin(user);
                }
            }
            finally
            {
                if (users.Length > 1)
                {
                    UIManager.HideWaitProgress();
                }
            }

            UIManager.ShowMessage(MsgResources.Done);
        }

        private void OnUserActivityReport(object sender, EventArgs args)
        {
            // Runs the activity report for the selected user's login and full name.
            new UserActivityReportDescriptor
            {
                LoggedUserName = CurrentUser.UserSecurity.Name,
                FullName = CurrentUser.UserAccount.FullName
            }.Execute(true);
        }

        private void OnSqlPermissionReport(object sender, EventArgs args)
        {
            // Runs the SQL permission report for the selected user's name and full name.
            new SQLPermissionReportDescriptor
            {
                UserName = CurrentUser.UserSecurity.Name,
                FullName = CurrentUser.UserAccount.FullName
            }.Execute(true);
        }

        private void OnRefreshUser(object sender, EventArgs args)
        {
            RefreshUsers(true, false);
            // Reapplies the search filter to the reloaded rows and reselects the first visible row
            // if the previous one was filtered out.
            FilterUsers();
        }

        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            // Activating a row follows the same path as the Edit button, including the early
            // return when no user is selected.
            OnEditUser(this.butEditUser, EventArgs.Empty);
        }

        private void OnFilterTextChanged(object sender, EventArgs args)
        {
            FilterUsers();
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Every selection change recomputes the button states from the new selection.
            SetControlStates();
        }
    }
}

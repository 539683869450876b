/*
 * Dialog that edits which users and groups belong to a role. The constructor loads the role's
 * assignments from the security manager, sorted by name, into a list store. Each row holds the
 * member flag, an image, the name, the full name, an administrator icon and the RoleAssignment
 * object. Toggling one row, Select All and Unselect All write membership both to the
 * RoleAssignment and to the row's checkbox, and they leave administrator rows untouched. OK
 * collects the assignments from the store, hands them to UpdateRoleUsers, then responds Ok and
 * hides.
 */
using Client.Helpers;
using Client.Resources;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using System;
using System.Linq;

namespace Client.Windows.Management.Role
{
    public class RoleInfoAssignWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indices into storeUserGroups, matching the AppendValues order in the constructor:
        /// 0 member flag, 1 image, 2 name, 3 full name, 4 admin icon, 5 RoleAssignment.
        /// </summary>
        private const int MODEL_COLUMN_MEMBER = 0;
        private const int MODEL_COLUMN_NAME = 2;
        private const int MODEL_COLUMN_ADMIN = 4;
        private const int MODEL_COLUMN_VALUE = 5;

        [Builder.Object]
        private readonly Entry txtName;
        [Builder.Object]
        private readonly TreeView tvUserGroups;
        [Builder.Object]
        private readonly ListStore storeUserGroups;
        [Builder.Object]
        private readonly TreeModelFilter filterModel;
        [Builder.Object]
        private readonly TreeModelSort sortModel;

        private readonly UserEntity roleInfo;
        private readonly ISecurityManager manager;

        public RoleInfoAssignWindow(ISecurityManager manager, UserEntity roleInfo) : this(manager, roleInfo, BuilderHelper.CreateBuilder())
        {
        }

        private RoleInfoAssignWindow(ISecurityManager manager, UserEntity roleInfo, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.manager = manager;
            this.roleInfo = roleInfo;
            // Compares in reverse, so members sort before non-members: iter1 true, iter2 false
            // gives false.CompareTo(true) = -1, putting iter1 first. Rows whose value is not a
            // bool compare as equal.
            this.sortModel.SetSortFunc(MODEL_COLUMN_MEMBER, (model, iter1, iter2) =>
            {
                if (!(model.GetValue(iter1, MODEL_COLUMN_MEMBER) is bool isChecked1) ||
                    !(model.GetValue(iter2, MODEL_COLUMN_MEMBER) is bool isChecked2))
                    return 0;

                return isChecked2.CompareTo(isChecked1);
            });
            // The admin column holds a pixbuf or null, which cannot be compared, so this sort
            // reads IsAdministrator from the RoleAssignment in column 5. It puts administrators
            // first in the same reversed way.
            this.sortModel.SetSortFunc(MODEL_COLUMN_ADMIN, (model, iter1, iter2) =>
            {
                if (!(model.GetValue(iter1, MODEL_COLUMN_VALUE) is RoleAssignment groupInfo1) ||
                    !(model.GetValue(iter2, MODEL_COLUMN_VALUE) is RoleAssignment groupInfo2))
                    return 0;

                return groupInfo2.IsAdministrator.CompareTo(groupInfo1.IsAdministrator);
            });
            // Initial order is by name, ascending.
            this.sortModel.SetSortColumnId(MODEL_COLUMN_NAME, SortType.Ascending);

            this.txtName.Text = this.roleInfo.UserSecurity.Name;

            // Assignments are ordered by name before they are appended, so the store's own row
            // order is alphabetical too.
            foreach (var groupInfo in this.manager.GetRoleAssignments(this.roleInfo.ID).OrderBy(e=>e.Name))
            {
                this.storeUserGroups.AppendValues(
                        groupInfo.IsMember,
                        groupInfo.Image.ToPixbuf(),
                        groupInfo.Name,
                        groupInfo.FullName,
                        groupInfo.IsAdministrator ? ImageResources.StatusSuccessSmall.ToPixbuf() : null,
                        groupInfo
                    );
            }

            // Selects the first row when the view's model has any rows; an empty list leaves
            // nothing selected.
            if (this.tvUserGroups.Model.GetIterFirst(out var firstIter))
            {
                this.tvUserGroups.Selection.SelectIter(firstIter);
            }
        }

        protected void OnSelectAll(object sender, System.EventArgs args)
        {
            // The callback returns false to keep iterating; returning true would stop the walk.
            // Administrator rows keep their current membership.
            this.storeUserGroups.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment info))
                    return false;

                if (info.IsAdministrator)
                    return false;

                info.IsMember = true;
                model.SetValue(iter, MODEL_COLUMN_MEMBER, true);
                return false;
            });
        }

        protected void OnUnselectAll(object sender, System.EventArgs args)
        {
            this.storeUserGroups.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment info))
                    return false;

                if (info.IsAdministrator)
                    return false;

                info.IsMember = false;
                model.SetValue(iter, MODEL_COLUMN_MEMBER, false);
                return false;
            });
        }

        protected void OnOk(object sender, System.EventArgs args)
        {
            // Every assignment in the store is sent, changed or not, including administrators.
            // Membership edits were already written into these objects by the handlers.
            var roleAssignments = new System.Collections.Generic.List<RoleAssignment>();
            this.storeUserGroups.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment info))
                    return false;

                roleAssignments.Add(info);
                return false;
            });

            this.manager.UpdateRoleUsers(this.roleInfo.ID, roleAssignments);

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        protected void OnMemberToggle(object sender, ToggledArgs args)
        {
            // A path that does not resolve in the store, or a row without the expected values, is
            // ignored.
            if (!this.storeUserGroups.GetIterFromString(out var iter, args.Path))
                return;

            if (!(this.storeUserGroups.GetValue(iter, MODEL_COLUMN_MEMBER) is bool isChecked))
                return;

            if (!(this.storeUserGroups.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment info))
                return;

            if (info.IsAdministrator)
                return;

            // Flips the value shown in the row, then writes back from info.IsMember, so the row
            // and the object stay equal.
            info.IsMember = !isChecked;
            this.storeUserGroups.SetValue(iter, MODEL_COLUMN_MEMBER, info.IsMember);
        }
    }
}

/*
 * Lists the users who can belong to a role, one ListStore row per RoleAssignment returned by the
 * security manager, with a membership checkbox in column 0 and the assignment object itself in
 * column 5. The select-all, unselect-all and toggle handlers change only that checkbox and skip
 * rows of administrators. Save copies each checkbox into its assignment and sends every
 * assignment, members and non-members alike, to the manager in one UpdateRoleUsers call for this
 * role's ID.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using GLib;
using Gtk;

namespace Client.Views.Management.Role
{
    public class RoleUsersSettingsView : Gtk.Grid, Interfaces.ISettingPage
    {
        [Builder.Object] readonly Gtk.Button butSelectAll;
        [Builder.Object] readonly Gtk.Button butUnselectAll;
        [Builder.Object] readonly Gtk.TreeView tvRoles;
        [Builder.Object] readonly Gtk.ListStore storeRoles;

        /// <summary>
        /// Columns 1 to 4 hold the user image, name, full name and an administrator marker image.
        /// </summary>
        private const int MODEL_COLUMN_IS_MEMBER = 0;
        private const int MODEL_COLUMN_VALUE = 5;

        private readonly RoleEntity role;
        private readonly ISecurityManager manager;

        public RoleUsersSettingsView(RoleEntity role, ISecurityManager manager) : this(role, manager, BuilderHelper.CreateBuilder())
        { }

        private RoleUsersSettingsView(RoleEntity role, ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.role = role;
            this.manager = manager;

            this.LoadSettings();
        }

        public bool Save()
        {
            List<RoleAssignment> roles = new List<RoleAssignment>();

            this.storeRoles.Foreach((model, path, iter) =>
            {
                // Rows without a RoleAssignment are skipped; returning false keeps Foreach moving
                // to the next row.
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment role))
                    return false;

                // Mutates the assignment object stored in the row, so the checkbox state becomes
                // its IsMember.
                role.IsMember = (bool) this.storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER);
                roles.Add(role);

                return false;
            });

            // The list also holds unchecked users, with IsMember set to false.
            this.manager.UpdateRoleUsers(this.role.ID, roles);

            return true;
        }

        private void LoadSettings()
        {
            IEnumerable<RoleAssignment> roleAssignments = this.manager.GetRoleAssignments(this.role.ID);

            foreach (var roleAssignment in roleAssignments)
            {
                // Value order must match the column constants: membership flag at 0, assignment at
                // 5; column 4 gets a check image for administrators and null otherwise.
                this.storeRoles.AppendValues(
                    roleAssignment.IsMember,
                    roleAssignment.Image.ToPixbuf(),
                    roleAssignment.Name,
                    roleAssignment.FullName,
                    roleAssignment.IsAdministrator ? ImageResources.StatusCheckSmall.ToPixbuf() : null,
                    roleAssignment
                );
            }
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            this.storeRoles.Foreach((model, path, iter) =>
            {
                // Administrators keep whatever membership was loaded for them.
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment role) || role.IsAdministrator)
                    return false;
                
                model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, true);

                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            this.storeRoles.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment role) || role.IsAdministrator)
                    return false;

                model.SetValue(iter, MODEL_COLUMN_IS_MEMBER, false);

                return false;
            });
        }

        private void OnToggleIsMember(object sender, ToggledArgs args)
        {
            // args.Path is the string path of the clicked row; an invalid path, a non-bool flag or
            // an administrator row leaves the store unchanged.
            if (!this.storeRoles.GetIterFromString(out var iter, args.Path))
                return;

            if (!(this.storeRoles.GetValue(iter, MODEL_COLUMN_IS_MEMBER) is bool member))
                return;

            if (!(this.storeRoles.GetValue(iter, MODEL_COLUMN_VALUE) is RoleAssignment role) || role.IsAdministrator)
                return;

            this.storeRoles.SetValue(iter, MODEL_COLUMN_IS_MEMBER, !member);
        }
    }
}

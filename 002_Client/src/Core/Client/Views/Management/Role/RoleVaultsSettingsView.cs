/*
 * Shows every vault known to the security manager with a checkbox telling whether the role has
 * access, keeping the RepositoryEntity in column 4. When the manager reports that repositories are
 * unsupported, LoadSettings adds no rows and Save returns true without writing anything. Save
 * marks each entity Selected from its checkbox and passes only the selected ones to the role's
 * SaveRepositories, so unchecked vaults are left out of the saved list.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using GLib;
using Gtk;
using Client.Helpers;

namespace Client.Views.Management.Role
{
    public class RoleVaultsSettingsView : Gtk.Grid, Interfaces.ISettingPage
    {
        [Builder.Object] readonly Gtk.Frame frameVaults;
        [Builder.Object] readonly Gtk.ScrolledWindow scrolledWindowAdmin;
        [Builder.Object] readonly Gtk.Box boxAdmin;
        [Builder.Object] readonly Gtk.Button butSelectAll;
        [Builder.Object] readonly Gtk.Button butUnselectAll;
        [Builder.Object] readonly Gtk.TreeView tvVaults;
        [Builder.Object] readonly Gtk.ListStore storeVaults;

        /// <summary>
        /// Columns 1 to 3 hold the small image, the name and the description.
        /// </summary>
        private const int MODEL_COLUMN_HAS_ACCESS = 0;
        private const int MODEL_COLUMN_VALUE = 4;

        private readonly RoleEntity role;
        private readonly ISecurityManager manager;

        public RoleVaultsSettingsView(RoleEntity role, ISecurityManager manager) : this(role, manager, BuilderHelper.CreateBuilder())
        { }

        private RoleVaultsSettingsView(RoleEntity role, ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.role = role;
            this.manager = manager;

            this.LoadSettings();
        }

        public bool Save()
        {
            // Checked again here so that nothing is saved for a page that loaded no rows.
            if (!manager.IsRepositorySupported)
                return true;

            List<RepositoryEntity> vaults = new List<RepositoryEntity>();

            this.storeVaults.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is RepositoryEntity vault))
                    return false;

                // Writes the checkbox into the entity stored in the row; the Where filter below
                // relies on this flag.
                vault.Selected = (bool) this.storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS);
                vaults.Add(vault);

                return false;
            });

            // Only checked vaults are passed: with three vaults of which two are checked, the
            // array has two entries.
            this.role.UserSecurity.SaveRepositories(vaults.Where(r => r.Selected).ToArray());

            return true;
        }

        private void LoadSettings()
        {
            if (!manager.IsRepositorySupported)
                return;

            Daldevel.RemoteDesktopManager.Business.Repository[] repositories = this.role.UserSecurity.GetRepositories();
            var allVaults = this.manager.GetAllRepositories();

            foreach (var vault in allVaults)
            {
                // A vault starts checked when the role's repository list has an entry with the
                // same ID; that list is scanned once for each vault.
                this.storeVaults.AppendValues(
                    repositories.Any(s => s.ID == vault.ID),
                    vault.SmallImage.ToPixbuf(),
                    vault.Name,
                    vault.Description,
                    vault
                );
            }
        }

        private void OnSelectAll(object sender, EventArgs args)
        {
            // Unlike the users page there is no administrator exception here: every row is
            // changed.
            this.storeVaults.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, true);

                return false;
            });
        }

        private void OnUnselectAll(object sender, EventArgs args)
        {
            this.storeVaults.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, false);

                return false;
            });
        }

        private void OnToggleHasAccess(object sender, ToggledArgs args)
        {
            // An invalid path or a non-bool flag leaves the row unchanged; otherwise the access
            // flag is inverted.
            if (!this.storeVaults.GetIterFromString(out var iter, args.Path))
                return;

            if (!(this.storeVaults.GetValue(iter, MODEL_COLUMN_HAS_ACCESS) is bool enabled))
                return;

            this.storeVaults.SetValue(iter, MODEL_COLUMN_HAS_ACCESS, !enabled);
        }
    }
}

/*
 * Edits four privileges of a role (view information, view global logs, import and export), each
 * through a combo box whose rows carry a PermissionRightValue in column 1. The constructor reads
 * the role's custom security object and selects the Allowed or Forbidden row for each privilege.
 * It then shows either the privilege frames or an administrator notice. OptionChanged lets the
 * administrator state change while the page is open. Save reads the combos back, forcing every
 * privilege to true for an administrator, and writes the object back to the role as XML.
 */
using System;
using Gtk;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;

namespace Client.Views.Management.Role
{
    public class RolePrivilegesSettingsView : Gtk.Box, Interfaces.ISettingPage, Interfaces.IOptionChangeAware
    {
        [Builder.Object] readonly Gtk.Frame framePrivileges;
        [Builder.Object] readonly Gtk.Frame frameImportExport;
        [Builder.Object] readonly Gtk.Box boxAdmin;
        [Builder.Object] readonly Gtk.ComboBox cbViewInformation;
        [Builder.Object] readonly Gtk.ComboBox cbViewGlobalLogs;
        [Builder.Object] readonly Gtk.ComboBox cbImport;
        [Builder.Object] readonly Gtk.ComboBox cbExport;

        /// <summary>
        /// Model column holding the PermissionRightValue behind each combo row; both the Current*
        /// getters and SetPermissionRightValue read it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        private readonly RoleEntity role;

        /// <summary>
        /// Set by LoadSettings from the role and later by OptionChanged; Save consults it, so an
        /// administrator is saved with all four privileges granted whatever the hidden combos show.
        /// </summary>
        private bool isAdministrator;

        public RolePrivilegesSettingsView(RoleEntity role) : this(role, BuilderHelper.CreateBuilder())
        { }

        private RolePrivilegesSettingsView(RoleEntity role, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.role = role;

            // The notice is added before LoadSettings and before the visibility is decided below,
            // so it is already in place when boxAdmin is shown.
            this.boxAdmin.Add(new Controls.InfoTextView {Text = UIResources.lblPrivilegesAreOnlyAvailableIfTheUserIsNotAnAdministrator});

            // Must run before the visibility lines because it is what sets isAdministrator.
            this.LoadSettings();

            // Exactly one side is visible: the notice for administrators, the two privilege frames
            // otherwise.
            this.boxAdmin.Visible = this.isAdministrator;
            this.framePrivileges.Visible = this.frameImportExport.Visible = !this.isAdministrator;
        }

        /// <summary>
        /// Returns the value stored in the active row, or Forbidden when no row is active, so an
        /// unselected combo counts as denied; the other three Current* properties do the same on
        /// their own combos.
        /// </summary>
        private PermissionRightValue CurrentViewInformation
        {
            get
            {
                if (this.cbViewInformation.GetActiveIter(out var iter))
                {
                    return (PermissionRightValue) this.cbViewInformation.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return PermissionRightValue.Forbidden;
            }
        }

        private PermissionRightValue CurrentViewGlobalLogs
        {
            get
            {
                if (this.cbViewGlobalLogs.GetActiveIter(out var iter))
                {
                    return (PermissionRightValue) this.cbViewGlobalLogs.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return PermissionRightValue.Forbidden;
            }
        }

        private PermissionRightValue CurrentImport
        {
            get
            {
                if (this.cbImport.GetActiveIter(out var iter))
                {
                    return (PermissionRightValue) this.cbImport.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return PermissionRightValue.Forbidden;
            }
        }

        private PermissionRightValue CurrentExport
        {
            get
            {
                if (this.cbExport.GetActiveIter(out var iter))
                {
                    return (PermissionRightValue) this.cbExport.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return PermissionRightValue.Forbidden;
            }
        }

        /// <summary>
        /// Boolean view over the combo: only Allowed reads as true, and assigning true or false
        /// selects the Allowed or Forbidden row through SetPermissionRightValue.
        /// </summary>
        private bool CanViewInformation
        {
            get => CurrentViewInformation == PermissionRightValue.Allowed;
            set => SetPermissionRightValue(this.cbViewInformation, value);
        }

        private bool CanViewGlobalLogs
        {
            get => CurrentViewGlobalLogs == PermissionRightValue.Allowed;
            set => SetPermissionRightValue(this.cbViewGlobalLogs, value);
        }

        private bool CanImport
        {
            get => CurrentImport == PermissionRightValue.Allowed;
            set => SetPermissionRightValue(this.cbImport, value);
        }

        private bool CanExport
        {
            get => CurrentExport == PermissionRightValue.Allowed;
            set => SetPermissionRightValue(this.cbExport, value);
        }

        public bool Save()
        {
            // Changes are made on the object read from the role and take effect only once it is
            // serialized back into CustomSecurity below.
            var customSecurity = this.role.UserSecurity.GetCustomSecurityObject();

            // The OR means an administrator is saved with every privilege true; for a
            // non-administrator only an Allowed selection yields true, and Default, Enabled or no
            // selection yields false.
            customSecurity.CanExport = this.CanExport || this.isAdministrator;
            customSecurity.CanImport = this.CanImport || this.isAdministrator;
            customSecurity.CanViewGlobalLogs = this.CanViewGlobalLogs || this.isAdministrator;
            customSecurity.CanViewInformations = this.CanViewInformation || this.isAdministrator;

            this.role.UserSecurity.CustomSecurity = customSecurity.ToXml();

            // The page never rejects a save.
            return true;
        }

        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                // nameof yields the string "isAdministrator", so only that option name with a bool
                // payload is handled; any other name, or a non-bool value, is ignored.
                case nameof(this.isAdministrator) when option is bool isAdministrator:
                    this.isAdministrator = isAdministrator;

                    this.boxAdmin.Visible = isAdministrator;
                    this.framePrivileges.Visible = this.frameImportExport.Visible = !isAdministrator;
                    break;
            }
        }

        private void LoadSettings()
        {
            var customSecurity = this.role.UserSecurity.GetCustomSecurityObject();

            var defaultOrEnabled = new[] { PermissionRightValue.Default, PermissionRightValue.Enabled };

            // All four combos are filled by the same helper call with the same filter and value
            // list, so they offer the same rows.
            EnumHelper.PopulateLocalized(this.cbViewInformation, value => value == PermissionRightValue.Forbidden, defaultOrEnabled);
            EnumHelper.PopulateLocalized(this.cbViewGlobalLogs, value => value == PermissionRightValue.Forbidden, defaultOrEnabled);
            EnumHelper.PopulateLocalized(this.cbImport, value => value == PermissionRightValue.Forbidden, defaultOrEnabled);
            EnumHelper.PopulateLocalized(this.cbExport, value => value == PermissionRightValue.Forbidden, defaultOrEnabled);

            // Read before the setters below, which depend on it.
            this.isAdministrator = this.role.UserSecurity.IsAdministrator;

            // For an administrator every combo is set to Allowed; otherwise the stored flag
            // chooses Allowed or Forbidden.
            this.CanImport = this.isAdministrator || customSecurity.CanImport;
            this.CanViewGlobalLogs = this.isAdministrator || customSecurity.CanViewGlobalLogs;
            this.CanExport = this.isAdministrator || customSecurity.CanExport;
            this.CanViewInformation = this.isAdministrator || customSecurity.CanViewInformations;
        }

        /// <summary>
        /// Selects the first row whose column 1 value equals Allowed (for true) or Forbidden (for
        /// false); returning true from the Foreach callback stops the walk at that row. If the
        /// model is not a ListStore or no row matches, the active row stays as it was.
        /// </summary>
        private void SetPermissionRightValue(Gtk.ComboBox combo, bool value)
        {
            if (!(combo.Model is Gtk.ListStore store))
                return;

            var expectedValue = value ? PermissionRightValue.Allowed : PermissionRightValue.Forbidden;

            store.Foreach((model, path, iter) =>
            {
                if (!expectedValue.Equals(model.GetValue(iter, COMBOBOX_COLUMN_VALUE)))
                    return false;

                combo.SetActiveIter(iter);

                return true;
            });
        }
    }
}

/*
 * Asks the user how to export entries and exposes the chosen options as read-only properties.
 * These cover an optional master key, folder removal, security groups, credentials and shortcuts.
 * SetControlStates recomputes which controls are enabled and visible, and the master key handlers
 * call it again on each change. Credentials export depends on permission checks against the
 * offline manager, the connection manager and the security manager. The export file version combo
 * appears only on a development computer.
 */
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using Client.Views.Controls;
using Gtk;
using Client.Helpers;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows
{
    public class SelectExportModeWindow : BaseModalDialog
    {
        /// <summary>
        /// The export version combo's model stores the RDMExportVersion value in this column.
        /// </summary>
        private const Int32 COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object]
        private readonly Label lblExportFileVersion;

        [Builder.Object]
        private readonly CheckButton chkRemoveAllGroups;
        [Builder.Object]
        private readonly CheckButton chkIncludeSecurityGroups;
        [Builder.Object]
        private readonly CheckButton chkIncludeCredentials;
        [Builder.Object]
        private readonly CheckButton chkExcludeShortcuts;
        [Builder.Object]
        private readonly CheckButton chkUseMasterKey;
        [Builder.Object]
        private readonly Button butOk;
        [Builder.Object]
        private readonly SizeGroup sgMasterKey;
        [Builder.Object]
        private readonly ComboBox cbExportFileVersion;

        private readonly PasswordEntry txtMasterKey;

        /// <summary>
        /// When the master key option is off, callers get an empty string even if a password was
        /// typed.
        /// </summary>
        public String MasterKey => this.chkUseMasterKey.Active ? this.txtMasterKey.Password : String.Empty;
        public Boolean CanExcludeShortcuts { set => this.chkExcludeShortcuts.Visible = value; }

        /// <summary>
        /// Permission is checked again when the property is read, so a checked box alone does not
        /// turn on credential export.
        /// </summary>
        public Boolean IncludeCredentials => this.chkIncludeCredentials.Active && this.CanExportCredentials;

        public Boolean ExcludeShortcuts => this.chkExcludeShortcuts.Active;

        public RDMExportVersion ExportFileVersion
        {
            get
            {
                if (this.cbExportFileVersion.GetActiveIter(out var iter))
                {
                    return (RDMExportVersion)this.cbExportFileVersion.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                // Falls back to the current format when the combo has no active item, as when the
                // combo is hidden and never set.
                return RDMExportVersion.Current;
            }
        }

        public Boolean IncludeSecurityGroups => this.chkIncludeSecurityGroups.Active;

        public Boolean RemoveAllFolders => this.chkRemoveAllGroups.Active;

        private Boolean ShowVersionSelection => SystemService.IsDevelopmentComputer;

        private Boolean CanExportCredentials
        {
            get
            {
                if (OfflineManager.AllowExport)
                {
                    return true;
                }
                // Without offline export rights, credentials can only be exported once the
                // connection manager is ready and the user either has export rights or is in the
                // private connection context.
                return ConnectionManager.IsReady && (SecurityManager.CanExport || PrivateConnectionManager.IsCurrent);
            }
        }

        public SelectExportModeWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SelectExportModeWindow(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // Both this button wrapper and PasswordEntry are built on the same butVisibility
            // widget.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butVisibility"));

            this.txtMasterKey = new PasswordEntry(builder.GetRawOwnedObject("txtMasterKey"), builder.GetObject("butVisibility") as Button);

            // The predicate picks out RDMExportVersion.Current among the enum values.
            cbExportFileVersion.PopulateLocalized<RDMExportVersion>(value => value == RDMExportVersion.Current);

            this.lblExportFileVersion.Visible = this.cbExportFileVersion.Visible = this.ShowVersionSelection;

            SetControlStates();
        }

        private void SetControlStates()
        {
            this.chkIncludeCredentials.Sensitive = this.CanExportCredentials;

            // Every widget in the master key size group is enabled only while the master key
            // option is checked.
            sgMasterKey.Widgets.ForEach(widget => widget.Sensitive = this.chkUseMasterKey.Active);

            // OK is disabled only when a master key is requested but still empty.
            this.butOk.Sensitive = !this.chkUseMasterKey.Active || !String.IsNullOrEmpty(this.txtMasterKey.Password);
            // Security groups can only be included when the data source supports security and is
            // not an offline file.
            this.chkIncludeSecurityGroups.Visible = ConnectionManager.DataSource.IsSecuritySupported && ConnectionManager.DataSource.DataSourceType != DataSourceType.OfflineFile;
        }

        private void OnMasterKeyChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnUseMasterKeyToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var result = UIManager.ShowPasswordGenerator(true);

            // An empty result leaves the typed master key unchanged.
            if (!String.IsNullOrEmpty(result))
            {
                this.txtMasterKey.Password = result;
            }
        }
    }
}

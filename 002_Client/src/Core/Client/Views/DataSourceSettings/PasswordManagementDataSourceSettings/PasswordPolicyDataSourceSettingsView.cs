/*
 * Shows and edits a data source's password policy settings in a Gtk frame loaded from a builder
 * definition. The constructor binds the widgets, copies the stored settings into them with
 * LoadSettings, then calls SetControlStates so the macro checkbox's sensitivity matches what was
 * loaded. Save reads the checkboxes, spin button and strength combo back into a clone of the
 * settings and hands it to DataSourceManager.SaveDataSourceSettings.
 */
using Client.Common;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.PasswordEntries;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings
{
    public class PasswordPolicyDataSourceSettingsView : Gtk.Frame, ISettingPage
    {
        #region Constants

        /// <summary>
        /// Model column holding the enum value of each combo row; the getter casts whatever is
        /// stored there.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion
        
        #region Properties

        /// <summary>
        /// With no active row this returns the enum's zero value, and Save stores that zero value
        /// as the strength method.
        /// </summary>
        private PasswordStrengthCalculator CurrentPasswordStrengthCalculator
        {
            get
            {
                if (cbPasswordStrengthCalculator.GetActiveIter(out var iter))
                {
                    return (PasswordStrengthCalculator) cbPasswordStrengthCalculator.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return default(PasswordStrengthCalculator);
            }
        }

        #endregion

        #region Fields

        private readonly BaseConnectionDataSource dataSource;

        #endregion

        #region Constructors

        public PasswordPolicyDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder()) { }

        private PasswordPolicyDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect must run first: it fills the [Builder.Object] fields and connects
            // handlers, and LoadSettings and SetControlStates would dereference null widgets
            // without it.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSource = dataSource;

            // LoadSettings goes before SetControlStates because the sensitivity is derived from
            // the checkbox state it loads.
            this.LoadSettings();
            this.SetControlStates();
        }

        #endregion

        #region ISettingPage Implementation

        public bool Save()
        {
            // Changes go onto the object returned by Clone, not the one from
            // GetDataSourceSettings, and reach the data source only through SaveDataSourceSettings
            // below.
            var settings = dataSource.GetDataSourceSettings().Clone();
            
            settings.DisableSharedPassword = chkDisableSharedPassword.Active;
            // The checkbox is worded positively while the setting is a Disable flag, so the value
            // is inverted here and in LoadSettings.
            settings.DisablePasswordVariable = !chkAllowPasswordVariableForAllEntries.Active;
            settings.DisableToolPassword = chkDisableToolPassword.Active;
            settings.DisableUserSpecificSettingsPassword = chkDisableUserSpecificSettingsPassword.Active;
            settings.AllowDatasourceUsernameVariable = chkAllowDatasourceUsernameVariable.Active;
            settings.AllowDatasourceDomainVariable = chkAllowDatasourceDomainVariable.Active;
            settings.AllowDatasourcePasswordVariable = chkAllowDatasourcePasswordVariable.Active;
            settings.AllowRevealPassword = chkAllowRevealPasswordForAdminAndAuthorizedUsers.Active;
            settings.AllowClipboardPassword = chkAllowClipboardPassword.Active;
            // Both boxes must be checked: macros checked with the all-entries box cleared saves
            // false, even though the greyed-out macros box still shows checked.
            settings.AllowSendKeyPassword = chkAllowPasswordVariableInMacros.Active && chkAllowPasswordVariableForAllEntries.Active;
            settings.PasswordHistory = sbPasswordHistory.ValueAsInt;
            settings.PasswordStrengthMethod = CurrentPasswordStrengthCalculator;
            
            DataSourceManager.SaveDataSourceSettings(dataSource, settings);

            return true;
        }

        #endregion
        
        #region Settings

        /// <summary>
        /// The predicate passed for the strength combo compares each enum value with the stored
        /// method.
        /// </summary>
        private void LoadSettings()
        {
            var settings = dataSource.GetDataSourceSettings();

            chkDisableSharedPassword.Active = settings.DisableSharedPassword;
            chkAllowPasswordVariableForAllEntries.Active = !settings.DisablePasswordVariable;
            chkDisableToolPassword.Active = settings.DisableToolPassword;
            chkDisableUserSpecificSettingsPassword.Active = settings.DisableUserSpecificSettingsPassword;
            chkAllowDatasourceUsernameVariable.Active = settings.AllowDatasourceUsernameVariable;
            chkAllowDatasourceDomainVariable.Active = settings.AllowDatasourceDomainVariable;
            chkAllowDatasourcePasswordVariable.Active = settings.AllowDatasourcePasswordVariable;
            chkAllowRevealPasswordForAdminAndAuthorizedUsers.Active = settings.AllowRevealPassword;
            chkAllowClipboardPassword.Active = settings.AllowClipboardPassword;
            chkAllowPasswordVariableInMacros.Active = settings.AllowSendKeyPassword;
            EnumHelper.PopulateLocalized<PasswordStrengthCalculator>(cbPasswordStrengthCalculator, 
                value => value == settings.PasswordStrengthMethod, new[] { PasswordStrengthCalculator.zxcvbn });
            sbPasswordHistory.Value = settings.PasswordHistory;
            
            // These three checkboxes are shown only for the MicrosoftSQLServer and
            // MicrosoftSQLServerFile types; hidden ones keep their loaded values, and Save writes
            // those back unchanged.
            chkAllowDatasourceUsernameVariable.Visible = chkAllowDatasourceDomainVariable.Visible =
                chkAllowDatasourcePasswordVariable.Visible =
                    dataSource.DataSourceType == DataSourceType.MicrosoftSQLServer || dataSource.DataSourceType == DataSourceType.MicrosoftSQLServerFile;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Greys out the macros checkbox when password variables are not allowed for all entries,
        /// the same condition Save applies to AllowSendKeyPassword.
        /// </summary>
        private void SetControlStates()
        {
            chkAllowPasswordVariableInMacros.Sensitive = chkAllowPasswordVariableForAllEntries.Active;
        }

        /// <summary>
        /// Has no caller in this class; it is reached through the signal connections made by
        /// Autoconnect and re-applies SetControlStates.
        /// </summary>
        private void OnAllowPasswordVariableForAllEntries(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Also reached only through Autoconnect; Run's result is not read, the window is destroyed
        /// once Run returns, and no setting changes here.
        /// </summary>
        private void OnAllowPasswordForExternalSystem(object sender, EventArgs args)
        {
            ConnectionUnsafePasswordWindow window = new ConnectionUnsafePasswordWindow();
            window.Run();
            window.Destroy();
        }
        
        #endregion

        #region Fields
#pragma warning disable 169,649

        [Builder.Object] private readonly SpinButton sbPasswordHistory;
        [Builder.Object] private readonly CheckButton chkDisableSharedPassword;
        [Builder.Object] private readonly CheckButton chkDisableToolPassword;
        [Builder.Object] private readonly CheckButton chkDisableUserSpecificSettingsPassword;
        [Builder.Object] private readonly CheckButton chkAllowPasswordVariableForAllEntries;
        [Builder.Object] private readonly CheckButton chkAllowPasswordVariableInMacros;
        [Builder.Object] private readonly CheckButton chkAllowRevealPasswordForAdminAndAuthorizedUsers;
        [Builder.Object] private readonly CheckButton chkAllowClipboardPassword;
        [Builder.Object] private readonly CheckButton chkAllowDatasourceUsernameVariable;
        [Builder.Object] private readonly CheckButton chkAllowDatasourceDomainVariable;
        [Builder.Object] private readonly CheckButton chkAllowDatasourcePasswordVariable;
        [Builder.Object] private readonly ComboBox cbPasswordStrengthCalculator;
        [Builder.Object] private readonly Button butAllowPasswordForExternalSystem;
#pragma warning restore 169,649
        #endregion
    }
}

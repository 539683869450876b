/*
 * Edits three password validation policies of a data source, each chosen from an enum-backed combo
 * box. LoadSettings fills the combos through EnumHelper.PopulateLocalized, passing a predicate
 * that compares each value with the stored setting. Save reads the active values back through the
 * three Current properties into a clone of the settings and saves it through DataSourceManager.
 * For the pwned-password combo the array passed as the third argument depends on
 * dataSource.Security.IsPasswordPwnedUsageRequiredSupported.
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

namespace Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings
{
    public class PasswordValidationDataSourceSettingsView : Gtk.Frame, ISettingPage
    {
        #region Constants

        /// <summary>
        /// Column holding each row's enum value; all three getters read it.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion
        
        #region Properties

        /// <summary>
        /// Each of the three getters returns its combo's active enum value, or the enum's zero
        /// value when no row is active, and Save writes that value as is.
        /// </summary>
        private ForbiddenPasswordUsage CurrentForbiddenPasswordUsage
        {
            get
            {
                if (cbForbiddenPasswordUsage.GetActiveIter(out var iter))
                {
                    return (ForbiddenPasswordUsage) cbForbiddenPasswordUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return default(ForbiddenPasswordUsage);
            }
        }
        
        private PasswordComplexityUsage CurrentPasswordComplexityUsage
        {
            get
            {
                if (cbPasswordComplexityUsage.GetActiveIter(out var iter))
                {
                    return (PasswordComplexityUsage) cbPasswordComplexityUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return default(PasswordComplexityUsage);
            }
        }

        private PasswordPwnedUsage CurrentPasswordPwnedUsage
        {
            get
            {
                if (cbPasswordPwnedUsage.GetActiveIter(out var iter))
                {
                    return (PasswordPwnedUsage)cbPasswordPwnedUsage.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);
                }

                return default(PasswordPwnedUsage);
            }
        }

        #endregion

        #region Fields

        private readonly BaseConnectionDataSource dataSource;

        #endregion

        #region Constructors

        public PasswordValidationDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder()) { }

        private PasswordValidationDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Widget fields are filled here, so this must precede LoadSettings.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSource = dataSource;

            this.LoadSettings();
        }

        #endregion

        #region ISettingPage Implementation

        public bool Save()
        {
            // Edits go onto the clone and reach the data source only through
            // SaveDataSourceSettings; nothing is checked, and the method always returns true.
            var settings = dataSource.GetDataSourceSettings().Clone();

            settings.ForbiddenPasswordUsage = CurrentForbiddenPasswordUsage;
            settings.PasswordComplexityUsage = CurrentPasswordComplexityUsage;
            settings.PasswordPwnedUsage = CurrentPasswordPwnedUsage;

            DataSourceManager.SaveDataSourceSettings(dataSource, settings);

            return true;
        }

        #endregion
        
        #region Settings

        private void LoadSettings()
        {
            var settings = dataSource.GetDataSourceSettings();

            // The third argument differs per combo: MasterUnsecure here, ChangePasswordOnly and
            // MasterPasswordOnly for complexity.
            EnumHelper.PopulateLocalized<ForbiddenPasswordUsage>(cbForbiddenPasswordUsage,
                value => value == settings.ForbiddenPasswordUsage, new[] { ForbiddenPasswordUsage.MasterUnsecure });
            EnumHelper.PopulateLocalized<PasswordComplexityUsage>(cbPasswordComplexityUsage,
                value => value == settings.PasswordComplexityUsage, new[] { PasswordComplexityUsage.ChangePasswordOnly, PasswordComplexityUsage.MasterPasswordOnly });

            // When the flag is true only MasterUnsecure is passed; when it is false
            // MasterUnsecureAndSync is passed as well. Either way the predicate compares against
            // settings.PasswordPwnedUsage.
            if (dataSource != null && dataSource.Security.IsPasswordPwnedUsageRequiredSupported)
            {
                EnumHelper.PopulateLocalized<PasswordPwnedUsage>(cbPasswordPwnedUsage,
                    value => value == settings.PasswordPwnedUsage, new[] { PasswordPwnedUsage.MasterUnsecure });
            }
            else
            {
                EnumHelper.PopulateLocalized<PasswordPwnedUsage>(cbPasswordPwnedUsage,
                    value => value == settings.PasswordPwnedUsage, new[] { PasswordPwnedUsage.MasterUnsecure, PasswordPwnedUsage.MasterUnsecureAndSync });
            }
        }

        #endregion
        
        #region Fields
#pragma warning disable 169,649

        [Builder.Object] private readonly ComboBox cbForbiddenPasswordUsage;
        [Builder.Object] private readonly ComboBox cbPasswordComplexityUsage;
        [Builder.Object] private readonly ComboBox cbPasswordPwnedUsage;
#pragma warning restore 169,649
        #endregion
    }
}

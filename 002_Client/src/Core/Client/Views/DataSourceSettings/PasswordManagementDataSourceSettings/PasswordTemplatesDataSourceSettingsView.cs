/*
 * Lets the user choose a data source's default password template and whether it is forced.
 * LoadSettings fills the combo's ListStore with a no-template row followed by the templates sorted
 * by name, sets the force checkbox, then activates the row whose template ID matches the stored
 * default. Save copies the force flag and the chosen template's ID into a clone of the settings,
 * using an empty string when no template is chosen, and saves it through DataSourceManager.
 */
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.PasswordEntries;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Gtk;
using System;
using System.Collections.Generic;

namespace Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings
{
    public class PasswordTemplatesDataSourceSettingsView : Gtk.Frame, ISettingPage
    {
        #region Constants

        private const int COMBOBOX_COLUMN_VALUE = 1;

        #endregion
        
        #region Properties

        /// <summary>
        /// Returns the PasswordConfiguration in column 1 of the active row, or null both when no
        /// row is active and when the no-template row is active, since that row holds null.
        /// </summary>
        private PasswordConfiguration CurrentDefaultPasswordTemplate
        {
            get
            {
                if (cbDefaultPasswordTemplate.GetActiveIter(out var iter))
                {
                    return cbDefaultPasswordTemplate.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;
                }

                return null;
            }
        }

        #endregion

        #region Fields

        private readonly BaseConnectionDataSource dataSource;


        #endregion

        #region Constructors

        public PasswordTemplatesDataSourceSettingsView(BaseConnectionDataSource dataSource)
            : this(dataSource, BuilderHelper.CreateBuilder()) { }

        private PasswordTemplatesDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Autoconnect fills the widget fields before LoadSettings uses them.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSource = dataSource;

            this.LoadSettings();
        }

        #endregion

        #region ISettingPage Implementation
        public bool Save()
        {
            var settings = dataSource.GetDataSourceSettings().Clone();

            settings.ForceDefaultPasswordTemplate = chkForceDefaultTemplate.Active;
            var template = CurrentDefaultPasswordTemplate;
            // A null template becomes an empty ID, so picking the no-template row and leaving the
            // combo with no active row both clear the default.
            settings.DefaultPasswordTemplate = template != null ? template.ID : string.Empty;

            DataSourceManager.SaveDataSourceSettings(dataSource, settings);

            return true;
        }

        #endregion
        
        #region Settings

        private void LoadSettings()
        {
            var settings = dataSource.GetDataSourceSettings();

            // Rows must exist before the selection walk below can find one to activate.
            this.LoadPasswordTemplates(settings);
            chkForceDefaultTemplate.Active = settings.ForceDefaultPasswordTemplate;

            // If no stored template has the saved ID, for example an empty ID, this method
            // activates no row.
            var selectedTemplate =
                    settings.PasswordConfigurationTemplates.FirstOrDefault(x => x.ID == settings.DefaultPasswordTemplate);

            if (selectedTemplate != null)
            {
                cbDefaultPasswordTemplate.Model.Foreach((model, path, iter) =>
                {
                    var template = cbDefaultPasswordTemplate.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as PasswordConfiguration;

                    // template?.ID guards the no-template row, whose value is null.
                    if (selectedTemplate.ID == template?.ID)
                    {
                        cbDefaultPasswordTemplate.SetActiveIter(iter);
                        // Returning true stops the Foreach walk at the first match; false moves on
                        // to the next row.
                        return true;
                    }

                    return false;
                });
            }
        }

        private void LoadPasswordTemplates(Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings)
        {
            // Rows can only be appended to a ListStore; with any other model no rows are added and
            // the selection walk finds nothing.
            if (!(cbDefaultPasswordTemplate.Model is ListStore store))
            {
                return;
            }

            // The no-template row comes first and carries null, which
            // CurrentDefaultPasswordTemplate returns as null and Save turns into an empty ID.
            store.AppendValues(UIResources.lblNoTemplate, null);
            List<PasswordConfiguration> list = new List<PasswordConfiguration>();
            list.AddRange(dataSourceSettings.PasswordConfigurationTemplates);
            // Each row holds the display name in column 0 and the template object in column 1, the
            // column the getter and the selection walk read.
            foreach (PasswordConfiguration settings in list.OrderBy(o => o.Name))
            {
                store.AppendValues(settings.Name, settings);
            }
        }
        #endregion

        #region Fields
#pragma warning disable 169,649

        [Builder.Object] private readonly CheckButton chkForceDefaultTemplate;
        [Builder.Object] private readonly ComboBox cbDefaultPasswordTemplate;
#pragma warning restore 169,649
        #endregion
    }
}

/*
 * Edits a data source's forbidden-password list, its case sensitivity and its verification mode.
 * The constructor wires the builder widgets and then loads the current settings into them. Save
 * reads the widgets back into a clone of the settings and stores the clone through
 * DataSourceManager. The list lives in a text view, one password per line, and the same line
 * splitting feeds both Save and export, so both drop blank lines. Import replaces the text view's
 * content with a file's lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenter;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings
{
    public class ForbiddenPasswordsDataSourceSettingsView : Frame, ISettingPage
    {
        /// <summary>
        /// Model column that CurrentVerificationMode reads and casts back to the enum value of the
        /// selected row.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;
        [UI] private readonly CheckButton chkCaseSensitive = null;
        [UI] private readonly ComboBox cbVerificationMode = null;
        [UI] private readonly TextView txtForbiddenPasswords = null;
        [UI] private readonly Button butImport = null;
        [UI] private readonly Button butExport = null;

        private readonly BaseConnectionDataSource dataSource;

        public ForbiddenPasswordsDataSourceSettingsView(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// dataSource must be assigned before LoadSettings, which reads its settings to fill the
        /// widgets.
        /// </summary>
        private ForbiddenPasswordsDataSourceSettingsView(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSource = dataSource;

            LoadSettings();
        }

        private ForbiddenPasswordVerificationMode CurrentVerificationMode
        {
            get
            {
                // Falls back to AbsoluteMatch when no row is active.
                return cbVerificationMode.GetActiveIter(out TreeIter iter) ? (ForbiddenPasswordVerificationMode)cbVerificationMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : ForbiddenPasswordVerificationMode.AbsoluteMatch;
            }
        }

        public bool Save()
        {
            // Edits a clone, so the data source's current settings object stays untouched until
            // SaveDataSourceSettings receives the edited copy. Always reports true.
            Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings = dataSource.GetDataSourceSettings().Clone();

            dataSourceSettings.ForbiddenPasswords = GetForbiddenPasswords();
            dataSourceSettings.ForbiddenPasswordsCaseSensitive = chkCaseSensitive.Active;
            dataSourceSettings.ForbiddenPasswordsVerificationMode = CurrentVerificationMode;

            DataSourceManager.SaveDataSourceSettings(dataSource, dataSourceSettings);
            return true;
        }

        private void LoadSettings()
        {
            Daldevel.RemoteDesktopManager.Business.DataSourceSettings dataSourceSettings = dataSource.GetDataSourceSettings();

            LoadForbiddenPassword(dataSourceSettings);
            chkCaseSensitive.Active = dataSourceSettings.ForbiddenPasswordsCaseSensitive;
            // The predicate compares each enum value with the stored mode, so only the stored mode
            // matches.
            cbVerificationMode.PopulateLocalized<ForbiddenPasswordVerificationMode>(value => value == dataSourceSettings.ForbiddenPasswordsVerificationMode, null, null);
        }

        private string[] GetForbiddenPasswords()
        {
            List<string> value = new List<string>();

            // Each line runs from the start of line i to the start of line i+1, which for the last
            // line is the buffer end. Its newline is then removed and empty lines are skipped.
            // Example: buffer "abc\n\nxyz" has 3 lines and yields ["abc", "xyz"].
            for (int i = 0; i < txtForbiddenPasswords.Buffer.LineCount; i++)
            {
                var startIter = txtForbiddenPasswords.Buffer.GetIterAtLine(i);
                var endIter = txtForbiddenPasswords.Buffer.GetIterAtLine(i + 1);

                var line = txtForbiddenPasswords.Buffer.GetText(startIter, endIter, false).Replace("\n", string.Empty);

                if (!string.IsNullOrEmpty(line))
                {
                    value.Add(line);
                }
            }

            return value.ToArray();
        }

        private void LoadForbiddenPassword(Daldevel.RemoteDesktopManager.Business.DataSourceSettings myDataSourceSettings)
        {
            // Joins the entries with Environment.NewLine. An entry is written without a separator
            // while the buffer is still empty, so leading empty entries add no blank line.
            foreach (var pwd in myDataSourceSettings.ForbiddenPasswords)
            {
                if (string.IsNullOrEmpty(txtForbiddenPasswords.Buffer.Text))
                {
                    txtForbiddenPasswords.Buffer.Text = pwd;
                }
                else
                {
                    txtForbiddenPasswords.Buffer.Text += System.Environment.NewLine + pwd;
                }
            }
        }

        /// <summary>
        /// Runs a modal open dialog that starts in the user's profile folder and is filtered to the
        /// password extensions, and destroys it whatever the response.
        /// </summary>
        private void OnImport(object sender, EventArgs args)
        {
            string[] extensions = FilterConsts.PASSWORD_FILTER.ToArray();

            FileChooserDialog dialog = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Open, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblOpen, ResponseType.Accept)
            {
                Filter = new FileFilter()
            };

            dialog.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            Array.ForEach(extensions, ext =>
            {
                dialog.Filter.AddPattern("*." + ext);
            });

            if (dialog.Run() == (int)(ResponseType.Accept))
            {
                try
                {
                    // All lines are read before the buffer is cleared. A file that cannot be read
                    // leaves the current list in place, and the error is logged and shown.
                    List<string> fileLines = System.IO.File.ReadAllLines(dialog.File.Path).ToList();
                    txtForbiddenPasswords.Buffer.Text = string.Empty;

                    foreach (var line in fileLines)
                    {
                        if (string.IsNullOrEmpty(txtForbiddenPasswords.Buffer.Text))
                        {
                            txtForbiddenPasswords.Buffer.Text = line;
                        }
                        else
                        {
                            txtForbiddenPasswords.Buffer.Text += System.Environment.NewLine + line;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    UIManager.ShowErrorMessage(MsgResources.UnableToLoadTheData + System.Environment.NewLine + ex.Message);
                }
            }

            dialog.Destroy();
        }

        /// <summary>
        /// Saves the lines returned by GetForbiddenPasswords, so blank lines are not written.
        /// </summary>
        private void OnExport(object sender, EventArgs args)
        {
            string[] extensions = FilterConsts.PASSWORD_FILTER.ToArray();
            FileChooserDialog dialog = new FileChooserDialog(string.Empty, UIManager.GetCurrentModalWindow(), FileChooserAction.Save, UIResources.lblCancel, ResponseType.Cancel, UIResources.lblSave, ResponseType.Accept)
            {
                Filter = new FileFilter()
            };

            dialog.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            Array.ForEach(extensions, ext =>
            {
                dialog.Filter.AddPattern("*." + ext);
            });

            if (dialog.Run() == (int)(ResponseType.Accept))
            {
                if (!string.IsNullOrEmpty(dialog.Filename))
                {
                    string sPath = dialog.File.Path;
                    // Appends ".pwd" unless the name already ends in .txt or .pwd, ignoring case:
                    // "list" becomes "list.pwd", while "LIST.TXT" is kept.
                    if (!sPath.EndsWith(".txt", true, null) && !sPath.EndsWith(".pwd", true, null))
                    {
                        sPath += ".pwd";
                    }

                    File.WriteAllLines(sPath, GetForbiddenPasswords());
                }
            }

            dialog.Destroy();
        }
    }
}

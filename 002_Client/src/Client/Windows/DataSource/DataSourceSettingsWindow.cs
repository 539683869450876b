using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Connections;
using Client.Views.DataSourceSettings;
using Client.Views.DataSourceSettings.AdvancedDataSourceSettings;
using Client.Views.DataSourceSettings.ApplicationDataSourceSettings;
using Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings;
using Client.Views.DataSourceSettings.SessionRecordingDataSourceSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Settings;
using Gtk;

namespace Client.Windows.DataSource
{
    /// <summary>
    /// Edits the settings that a data source keeps for all its users, with the settings pages that the data source supports;
    /// they are saved with OK.
    /// </summary>
    public class DataSourceSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblDataSourceName;
        [Builder.Object] private readonly CheckButton chkAllowVirtualGroups;
        [Builder.Object] private readonly CheckButton chkPromptRefreshAllVaultsOnStartup;
        [Builder.Object] private readonly CheckButton chkIsAutoCheckIn;
        [Builder.Object] private readonly SpinButton spnAutoCheckInAfter;
        [Builder.Object] private readonly Notebook notebook;
        private readonly BaseConnectionDataSource dataSource;
        private readonly List<ISettingPage> pages = new List<ISettingPage>();
        #endregion

        #region Constructors
        public DataSourceSettingsWindow(BaseConnectionDataSource dataSource) : this(dataSource, BuilderHelper.CreateBuilder())
        {
        }

        private DataSourceSettingsWindow(BaseConnectionDataSource dataSource, Builder builder) : base(builder.GetRawOwnedObject("DataSourceSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dataSource = dataSource;
            var settings = dataSource?.GetDataSourceSettings() ?? new DataSourceSettings();
            this.lblDataSourceName.Text = dataSource?.Name ?? string.Empty;
            this.chkAllowVirtualGroups.Active = settings.AllowVirtualGroups;
            this.chkPromptRefreshAllVaultsOnStartup.Active = settings.PromptRefreshAllVaultsOnStartup;
            this.chkIsAutoCheckIn.Active = settings.IsAutoCheckIn;
            this.spnAutoCheckInAfter.Value = settings.AutoCheckInAfter;
            if (dataSource != null)
            {
                this.AddPages(dataSource);
            }

            this.Response += this.OnResponse;
        }
        #endregion

        #region Properties
        public DataSourceSettingsSections OpenedSection { get; set; } = DataSourceSettingsSections.Sessions;
        #endregion

        #region Methods
        /// <summary>
        /// The settings pages of the data source: the general and favourites pages of a Daldevel Server, the password, session
        /// recording, advanced and version pages of every data source that keeps settings, the permissions where it has security.
        /// </summary>
        private void AddPages(BaseConnectionDataSource dataSource)
        {
            if (dataSource is RDMSConnectionDataSource server)
            {
                this.AddPage(new GeneralDataSourceSettingsView(server), "General");
                this.AddPage(new FavoritesDataSourceSettingsView(server), "Favorites");
            }

            this.AddPage(new PasswordPolicyDataSourceSettingsView(dataSource), "Password Policy");
            this.AddPage(new PasswordTemplatesDataSourceSettingsView(dataSource), "Password Templates");
            this.AddPage(new PasswordValidationDataSourceSettingsView(dataSource), "Password Validation");
            this.AddPage(new ForbiddenPasswordsDataSourceSettingsView(dataSource), "Forbidden Passwords");
            this.AddPage(new SessionRecordingDataSourceSettingsView(dataSource), "Session Recording");
            this.AddPage(new AdvancedDataSourceSettingsView(dataSource), "Advanced");
            this.AddPage(new VersionManagementDataSourceSettingsView(dataSource), "Version Management");
            if (dataSource.Security.IsSupported)
            {
                var permissions = new Box(Orientation.Vertical, 6);
                foreach (SecurityRoleDataSourceRight right in Enum.GetValues(typeof(SecurityRoleDataSourceRight)))
                {
                    var editor = new PermissionsDataSourceEditorView(dataSource, right);
                    permissions.PackStart(editor, false, false, 0);
                    this.pages.Add(editor);
                }

                this.AppendScrolled(permissions, "Permissions");
            }

            this.notebook.ShowAll();
        }

        private void AddPage(Widget page, string title)
        {
            this.AppendScrolled(page, title);
            this.pages.Add((ISettingPage)page);
        }

        /// <summary>
        /// A page in a scrolled window, so that a wide or long page doesn't make the window bigger than the screen.
        /// </summary>
        private void AppendScrolled(Widget page, string title)
        {
            var scrolled = new ScrolledWindow();
            scrolled.Add(page);
            this.notebook.AppendPage(scrolled, new Label(title));
        }
        #endregion

        #region Event Handlers
        private void OnResponse(object sender, ResponseArgs args)
        {
            if (args.ResponseId != ResponseType.Ok || this.dataSource == null)
            {
                return;
            }

            var settings = this.dataSource.GetDataSourceSettings();
            settings.AllowVirtualGroups = this.chkAllowVirtualGroups.Active;
            settings.PromptRefreshAllVaultsOnStartup = this.chkPromptRefreshAllVaultsOnStartup.Active;
            settings.IsAutoCheckIn = this.chkIsAutoCheckIn.Active;
            settings.AutoCheckInAfter = this.spnAutoCheckInAfter.ValueAsInt;
            DataSourceManager.SaveDataSourceSettings(this.dataSource, settings);

            // Each page reads the settings as the pages before it saved them, and saves its own part.
            foreach (ISettingPage page in this.pages)
            {
                page.Save();
            }
        }
        #endregion
    }
}

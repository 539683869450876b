using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Settings;
using Gtk;

namespace Client.Windows.DataSource
{
    /// <summary>
    /// Edits the settings that a data source keeps for all its users; they are saved with OK.
    /// </summary>
    public class DataSourceSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblDataSourceName;
        [Builder.Object] private readonly CheckButton chkAllowVirtualGroups;
        [Builder.Object] private readonly CheckButton chkPromptRefreshAllVaultsOnStartup;
        [Builder.Object] private readonly CheckButton chkIsAutoCheckIn;
        [Builder.Object] private readonly SpinButton spnAutoCheckInAfter;
        private readonly BaseConnectionDataSource dataSource;
        private readonly DataSourceSettings settings;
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
            this.settings = dataSource?.GetDataSourceSettings() ?? new DataSourceSettings();
            this.lblDataSourceName.Text = dataSource?.Name ?? string.Empty;
            this.chkAllowVirtualGroups.Active = this.settings.AllowVirtualGroups;
            this.chkPromptRefreshAllVaultsOnStartup.Active = this.settings.PromptRefreshAllVaultsOnStartup;
            this.chkIsAutoCheckIn.Active = this.settings.IsAutoCheckIn;
            this.spnAutoCheckInAfter.Value = this.settings.AutoCheckInAfter;
            this.Response += this.OnResponse;
        }
        #endregion

        #region Properties
        public DataSourceSettingsSections OpenedSection { get; set; } = DataSourceSettingsSections.Sessions;
        #endregion

        #region Event Handlers
        private void OnResponse(object sender, ResponseArgs args)
        {
            if (args.ResponseId != ResponseType.Ok || this.dataSource == null)
            {
                return;
            }

            this.settings.AllowVirtualGroups = this.chkAllowVirtualGroups.Active;
            this.settings.PromptRefreshAllVaultsOnStartup = this.chkPromptRefreshAllVaultsOnStartup.Active;
            this.settings.IsAutoCheckIn = this.chkIsAutoCheckIn.Active;
            this.settings.AutoCheckInAfter = this.spnAutoCheckInAfter.ValueAsInt;
            DataSourceManager.SaveDataSourceSettings(this.dataSource, this.settings);
        }
        #endregion
    }
}

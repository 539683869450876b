using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the Password Hub account of the user (server URL, user name and password), kept in the user settings of the data source.
    /// </summary>
    public class HubMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtUrl;
        [Builder.Object] private readonly Entry txtUsername;
        #endregion

        #region Constructor
        public HubMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private HubMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("HubMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtUrl.Text = DataSourceService.UserSettings.HubUrl ?? string.Empty;
            this.txtUsername.Text = DataSourceService.UserSettings.HubUsername ?? string.Empty;
            this.txtPassword.Text = DataSourceService.UserSettings.HubPassword ?? string.Empty;
        }
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            DataSourceService.UserSettings.HubUrl = this.txtUrl.Text.Trim();
            DataSourceService.UserSettings.HubUsername = this.txtUsername.Text.Trim();
            DataSourceService.UserSettings.HubPassword = this.txtPassword.Text;
            DataSourceService.SaveUserSettings();

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}

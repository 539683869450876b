using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the SOLROTIA account of the user (user name and password), kept in the user settings of the data source.
    /// </summary>
    public class SOLROTIAMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtUsername;
        #endregion

        #region Constructor
        public SOLROTIAMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SOLROTIAMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("SOLROTIAMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtUsername.Text = DataSourceService.UserSettings.SOLROTIAUsername ?? string.Empty;
            this.txtPassword.Text = DataSourceService.UserSettings.SOLROTIAPassword ?? string.Empty;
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
            DataSourceService.UserSettings.SOLROTIAUsername = this.txtUsername.Text.Trim();
            DataSourceService.UserSettings.SOLROTIAPassword = this.txtPassword.Text;
            DataSourceService.SaveUserSettings();

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}

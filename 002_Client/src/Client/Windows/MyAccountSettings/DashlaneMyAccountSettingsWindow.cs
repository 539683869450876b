using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the Dashlane account of the user (email and master password), kept in the user settings of the data source.
    /// </summary>
    public class DashlaneMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtUsername;
        #endregion

        #region Constructor
        public DashlaneMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private DashlaneMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("DashlaneMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtUsername.Text = DataSourceService.UserSettings.DashlaneUsername ?? string.Empty;
            this.txtPassword.Text = DataSourceService.UserSettings.DashlanePassword ?? string.Empty;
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
            DataSourceService.UserSettings.DashlaneUsername = this.txtUsername.Text.Trim();
            DataSourceService.UserSettings.DashlanePassword = this.txtPassword.Text;
            DataSourceService.SaveUserSettings();

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}

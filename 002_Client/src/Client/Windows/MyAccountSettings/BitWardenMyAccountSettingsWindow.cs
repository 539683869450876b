using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the Bitwarden account of the user (email, master password, server URL) kept in the user settings of the data source.
    /// </summary>
    public class BitWardenMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables

        [Builder.Object] private readonly Entry txtCustomUrl;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtUsername;

        #endregion

        #region Constructor

        public BitWardenMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private BitWardenMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("BitWardenMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtUsername.Text = DataSourceService.UserSettings.BitwardenUsername ?? string.Empty;
            this.txtPassword.Text = DataSourceService.UserSettings.BitwardenPassword ?? string.Empty;
            this.txtCustomUrl.Text = DataSourceService.UserSettings.BitwardenCustomUrl ?? string.Empty;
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
            if (string.IsNullOrWhiteSpace(this.txtUsername.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return;
            }

            if (string.IsNullOrEmpty(this.txtPassword.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return;
            }

            DataSourceService.UserSettings.BitwardenUsername = this.txtUsername.Text.Trim();
            DataSourceService.UserSettings.BitwardenPassword = this.txtPassword.Text;
            DataSourceService.UserSettings.BitwardenCustomUrl = this.txtCustomUrl.Text.Trim();
            DataSourceService.SaveUserSettings();

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        #endregion
    }
}

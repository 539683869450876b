using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the SolroTiark account of the user (user name and password), kept in the user settings of the data source.
    /// </summary>
    public class SolroTiarkMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtUsername;
        #endregion

        #region Constructor
        public SolroTiarkMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SolroTiarkMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("SolroTiarkMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtUsername.Text = DataSourceService.UserSettings.SolroTiarkUsername ?? string.Empty;
            this.txtPassword.Text = DataSourceService.UserSettings.SolroTiarkPassword ?? string.Empty;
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
            DataSourceService.UserSettings.SolroTiarkUsername = this.txtUsername.Text.Trim();
            DataSourceService.UserSettings.SolroTiarkPassword = this.txtPassword.Text;
            DataSourceService.SaveUserSettings();

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}

using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the Kaspersky Password Manager account of the user (email, password and master password), kept in the user settings of the data source.
    /// </summary>
    public class KasperskyMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtMasterPassword;
        #endregion

        #region Constructor
        public KasperskyMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private KasperskyMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("KasperskyMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtEmail.Text = DataSourceService.UserSettings.KasperskyEmail ?? string.Empty;
            this.txtPassword.Text = DataSourceService.UserSettings.KasperskyPassword ?? string.Empty;
            this.txtMasterPassword.Text = DataSourceService.UserSettings.KasperskyMasterPassword ?? string.Empty;

            this.Response += this.OnResponse;
        }
        #endregion

        #region UI Events
        private void OnResponse(object sender, ResponseArgs args)
        {
            if (args.ResponseId != ResponseType.Ok)
                return;

            DataSourceService.UserSettings.KasperskyEmail = this.txtEmail.Text.Trim();
            DataSourceService.UserSettings.KasperskyPassword = this.txtPassword.Text;
            DataSourceService.UserSettings.KasperskyMasterPassword = this.txtMasterPassword.Text;
            DataSourceService.SaveUserSettings();
        }
        #endregion
    }
}

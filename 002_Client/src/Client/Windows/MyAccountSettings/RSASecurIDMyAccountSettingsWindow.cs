using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the RSA SecurID account of the user (username and PIN), kept in the user settings of the data source.
    /// </summary>
    public class RSASecurIDMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtPin;
        #endregion

        #region Constructor
        public RSASecurIDMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RSASecurIDMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("RSASecurIDMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtUsername.Text = DataSourceService.UserSettings.RSASecurIDUsername ?? string.Empty;
            this.txtPin.Text = DataSourceService.UserSettings.RSASecurIDPin ?? string.Empty;

            this.Response += this.OnResponse;
        }
        #endregion

        #region UI Events
        private void OnResponse(object sender, ResponseArgs args)
        {
            if (args.ResponseId != ResponseType.Ok)
                return;

            DataSourceService.UserSettings.RSASecurIDUsername = this.txtUsername.Text.Trim();
            DataSourceService.UserSettings.RSASecurIDPin = this.txtPin.Text;
            DataSourceService.SaveUserSettings();
        }
        #endregion
    }
}

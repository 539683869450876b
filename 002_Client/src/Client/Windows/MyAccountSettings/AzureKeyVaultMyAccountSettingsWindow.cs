using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the Azure Key Vault application (client ID and secret) of the user, kept in the user settings of the data source.
    /// </summary>
    public class AzureKeyVaultMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtClientID;
        [Builder.Object] private readonly Entry txtClientSecret;
        #endregion

        #region Constructor
        public AzureKeyVaultMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AzureKeyVaultMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("AzureKeyVaultMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtClientID.Text = DataSourceService.UserSettings.AzureKeyVaultClientID ?? string.Empty;
            this.txtClientSecret.Text = DataSourceService.UserSettings.AzureKeyVaultClientSecret ?? string.Empty;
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
            DataSourceService.UserSettings.AzureKeyVaultClientID = this.txtClientID.Text.Trim();
            DataSourceService.UserSettings.AzureKeyVaultClientSecret = this.txtClientSecret.Text;
            DataSourceService.SaveUserSettings();

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}

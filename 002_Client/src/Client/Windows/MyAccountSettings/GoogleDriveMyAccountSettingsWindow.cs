using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows.MyAccountSettings
{
    /// <summary>
    /// Edits the Google Drive account of the user (its email), kept in the user settings of the data source.
    /// </summary>
    public class GoogleDriveMyAccountSettingsWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtEmail;
        #endregion

        #region Constructor
        public GoogleDriveMyAccountSettingsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private GoogleDriveMyAccountSettingsWindow(Builder builder) : base(builder.GetRawOwnedObject("GoogleDriveMyAccountSettingsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtEmail.Text = DataSourceService.UserSettings.GoogleDriveEmail ?? string.Empty;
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
            DataSourceService.UserSettings.GoogleDriveEmail = this.txtEmail.Text.Trim();
            DataSourceService.SaveUserSettings();

            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}

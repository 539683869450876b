/*
 * Edits the Secret Server username, domain and password in the user settings through a modal
 * dialog. The constructor loads the stored values into the entries, Clear empties all three, and
 * Ok writes them back without any checks, saves, and closes with an Ok response.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;

namespace Client.Windows.MyAccountSettings
{
    public class SecretServerMyAccountSettingsWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Entry txtUsername;
        [Builder.Object]
        private readonly Entry txtDomain;
        private readonly PasswordEntry txtPassword;

        public
        SecretServerMyAccountSettingsWindow()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private
        SecretServerMyAccountSettingsWindow(Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // The password entry is wired to the visibility button wrapper created inline.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility")));
            
            // Null settings display as empty text.
            txtUsername.Text = DataSourceManager.UserSettings.SecretServerUsername ?? String.Empty;
            txtDomain.Text = DataSourceManager.UserSettings.SecretServerDomain ?? String.Empty;
            txtPassword.Password = DataSourceManager.UserSettings.SecretServerPassword ?? String.Empty;
        }

        private void OnClear(object sender, EventArgs args)
        {
            txtUsername.Text = string.Empty;
            txtDomain.Text = string.Empty;
            txtPassword.Password = string.Empty;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Empty fields are saved as empty strings, so clearing and then pressing Ok erases the
            // stored account.
            DataSourceManager.UserSettings.SecretServerUsername = txtUsername.Text;
            DataSourceManager.UserSettings.SecretServerDomain = txtDomain.Text;
            DataSourceManager.UserSettings.SecretServerPassword = txtPassword.Password;
            DataSourceManager.SaveUserSettings();

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}

/*
 * Edits the 1Password username, password and secret key held in the user settings through a modal
 * dialog. The constructor binds the layout, wraps the password and secret-key widgets as
 * PasswordEntry controls, and loads the stored values through three private properties that read
 * and write the entries directly. Two generator handlers can fill either secret field from the
 * password generator. Clear empties all three fields, and Ok saves only when every field is
 * filled, then responds Ok and hides.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;

namespace Client.Windows.MyAccountSettings
{
    public class OnePasswordMyAccountSettingWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Entry txtUsername;
        /// <summary>
        /// Both secret fields are created in the constructor from raw widgets rather than bound by
        /// the builder.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        private readonly PasswordEntry txtSecretKey;

        public OnePasswordMyAccountSettingWindow()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private OnePasswordMyAccountSettingWindow(Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            txtPassword     = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"));
            txtSecretKey    = new PasswordEntry(builder.GetRawOwnedObject("txtSecretKey"));

            // Null settings are shown as empty text; the properties below simply forward to the
            // entries.
            Username = DataSourceManager.UserSettings.OnePasswordUsername ?? String.Empty;
            Password = DataSourceManager.UserSettings.OnePasswordPassword ?? String.Empty;
            SecretKey = DataSourceManager.UserSettings.OnePasswordSecretKey ?? String.Empty;
        }

        private String Username
        {
            get
            {
                return txtUsername.Text;
            }
            set
            {
                txtUsername.Text = value;
            }
        }

        private String Password
        {
            get
            {
                return txtPassword.Password;
            }
            set
            {
                txtPassword.Password = value;
            }
        }

        private String SecretKey
        {
            get
            {
                return txtSecretKey.Password;
            }
            set
            {
                txtSecretKey.Password = value;
            }
        }

        private void OnPasswordGenerator(Object sender, EventArgs args)
        {
            // An empty or null result leaves the current password untouched.
            string name = UIManager.ShowPasswordGenerator(true);
            if (!string.IsNullOrEmpty(name))
            {
                txtPassword.Password = name;
            }
        }

        private void OnSecretKeyGenerator(Object sender, EventArgs args)
        {
            // Same pattern as the password generator, but the result goes into the secret key
            // field.
            string name = UIManager.ShowPasswordGenerator(true);
            if (!string.IsNullOrEmpty(name))
            {
                txtSecretKey.Password = name;
            }
        }

        private void OnClear(Object sender, EventArgs args)
        {
            // The assignment chains right to left, so all three fields receive the empty string.
            txtUsername.Text = txtPassword.Password = txtSecretKey.Password = String.Empty;
        }

        private void OnOk(Object sender, EventArgs args)
        {
            // Checks run in the order username, password, secret key. The first empty one shows
            // its message and returns, leaving the stored settings unchanged.
            if (String.IsNullOrEmpty(this.Username))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return;
            }

            if (String.IsNullOrEmpty(this.Password))
            {
                UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                return;
            }

            if (String.IsNullOrEmpty(this.SecretKey))
            {
                UIManager.ShowErrorMessage(MsgResources.SecretKeyIsRequired);
                return;
            }

            DataSourceManager.UserSettings.OnePasswordUsername    = this.Username;
            DataSourceManager.UserSettings.OnePasswordPassword    = this.Password;
            DataSourceManager.UserSettings.OnePasswordSecretKey    = this.SecretKey;
            DataSourceManager.SaveUserSettings();

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}

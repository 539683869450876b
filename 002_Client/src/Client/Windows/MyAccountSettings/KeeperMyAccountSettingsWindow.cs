/*
 * Edits the Keeper email and password kept in the user settings through a modal dialog built from
 * a Builder layout. The constructor binds the widgets, wraps the password field with visibility
 * and strength helpers, and fills both entries from the stored settings. Clear empties the fields.
 * Ok accepts the pair only when both are empty or both are filled, then writes them back, saves,
 * and closes with an Ok response.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using Client.Helpers;
using Client.Views.Controls;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.MyAccountSettings
{
    public class KeeperMyAccountSettingsWindow : BaseModalDialog
    {
        [Builder.Object]
        private readonly Entry   txtEmail;
        /// <summary>
        /// Not bound by the builder; it is created in the constructor as a wrapper around the raw
        /// txtPassword widget.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        public
        KeeperMyAccountSettingsWindow()
            : this(BuilderHelper.CreateBuilder())
        {
        }

        private
        KeeperMyAccountSettingsWindow(Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            // The wrapper object is not kept; the PasswordEntry below receives the same button,
            // looked up again by its id.
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword     = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button);
            new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);
            
            // A null stored value shows as an empty entry.
            txtEmail.Text      = DataSourceManager.UserSettings.KeeperUsername ?? String.Empty;
            txtPassword.Password = DataSourceManager.UserSettings.KeeperPassword ?? String.Empty;
        }

        private void
        OnClear(object sender, EventArgs args)
        {
            txtEmail.Text      = String.Empty;
            txtPassword.Password = String.Empty;
        }

        private void
        OnOk(object sender, EventArgs args)
        {
            // Both fields empty is accepted and stores two empty strings. Once either is filled
            // the other becomes required, so an email of "a@b" with no password stops at the
            // password message and nothing is saved.
            if (!String.IsNullOrEmpty(txtEmail.Text) ||
                !String.IsNullOrEmpty(txtPassword.Password))
            {
                if (String.IsNullOrEmpty(txtEmail.Text))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                    return;
                }

                if (String.IsNullOrEmpty(txtPassword.Password))
                {
                    UIManager.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
                    return;
                }
            }

            DataSourceManager.UserSettings.KeeperUsername = txtEmail.Text;
            DataSourceManager.UserSettings.KeeperPassword = txtPassword.Password;
            DataSourceManager.SaveUserSettings();

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}

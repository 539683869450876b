/*
 * Edits Pleasant Password Server host and account settings, either for the user directly or in the
 * context of a given credentials connection. With no connection every field is editable and
 * written to the user settings. With a connection, the host group and the account group are each
 * editable only when that connection uses the user's settings for them; otherwise they show the
 * connection's own values read-only. Ok writes back only the groups loaded from the user settings,
 * and a value-change handler recomputes whether Ok is enabled.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System;

namespace Client.Windows.MyAccountSettings
{
    public class PleasantPasswordServerMyAccountSettingsWindow : BaseModalDialog
    {
        [Gtk.Builder.ObjectAttribute]
        private readonly Gtk.Entry txtServiceUrl;
        [Gtk.Builder.ObjectAttribute]
        private readonly Gtk.SpinButton spinPort;
        [Gtk.Builder.ObjectAttribute]
        private readonly Gtk.Entry txtUsername;
        [Gtk.Builder.ObjectAttribute]
        private readonly Gtk.Button butClear;
        [Gtk.Builder.ObjectAttribute]
        private readonly Gtk.Button butOk;
        [Gtk.Builder.ObjectAttribute]
        private readonly Gtk.SizeGroup sgHost;
        [Gtk.Builder.ObjectAttribute]
        private readonly Gtk.SizeGroup sgAccount;
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Null when the dialog edits the user settings alone. Otherwise it is the connection whose
        /// flags decide which groups are editable and saved.
        /// </summary>
        private readonly CredentialsConnection connection;

        public PleasantPasswordServerMyAccountSettingsWindow(CredentialsConnection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private PleasantPasswordServerMyAccountSettingsWindow(CredentialsConnection connection, Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.connection = connection;

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button);

            // Clear is only offered when no connection is given.
            butClear.Sensitive = connection is null;

            sgHost.Widgets.ForEach(widget =>
            {
                // A null connection counts as using the user's settings, so the group stays
                // editable.
                widget.Sensitive = connection?.UseMyAccountSettingsForHost ?? true;
            });

            if (connection?.UseMyAccountSettingsForHost ?? true)
            {
                txtServiceUrl.Text = DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                // The stored port is cast to int, so any fractional part is dropped before
                // display.
                spinPort.Value = (int)DataSourceService.UserSettings.PleasantPasswordServerPort;
            }
            else
            {
                // Values come from the connection itself, and the group stays insensitive.
                txtServiceUrl.Text = connection.PleasantPasswordServerWebUrl;
                spinPort.Value = (int)connection.PleasantPasswordServerPort;
            }

            sgAccount.Widgets.ForEach(widget =>
            {
                widget.Sensitive = connection?.UseMyAccountSettings ?? true;
            });

            if (connection?.UseMyAccountSettings ?? true)
            {
                txtUsername.Text = DataSourceService.UserSettings.PleasantPasswordServerUserName;
                txtPassword.Password = DataSourceService.UserSettings.PleasantPasswordServerPassword;
            }
            else
            {
                txtUsername.Text = connection.PleasantPasswordServerUserName;
                txtPassword.Password = connection.PleasantPasswordServerPassword;
            }
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtServiceUrl.Text))
            {
                UIService.ShowErrorMessage(MsgResources.TheServerUrlIsRequired, false);
                return;
            }

            CredentialsConnection uiValueConnection = new CredentialsConnection();

            uiValueConnection.PleasantPasswordServerWebUrl = txtServiceUrl.Text;
            uiValueConnection.PleasantPasswordServerPort = (decimal)spinPort.Value;

            // The reader is built from a temporary connection holding only the URL and port. If it
            // yields no URI, nothing is opened.
            using (var reader = new PleasantPasswordServerReader(uiValueConnection))
            {
                if (reader.Uri == null || string.IsNullOrEmpty(reader.Uri.ToString()))
                    return;

                WebBrowserService.OpenBrowser(reader.Uri.ToString());
            }
        }

        private void OnClear(object sender, EventArgs args)
        {
            txtServiceUrl.Text = String.Empty;
            // Clear resets the port to 10001 and empties the other fields.
            spinPort.Value = 10001;
            txtUsername.Text = String.Empty;
            txtPassword.Password = String.Empty;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Each group is written only if it was loaded from the user settings. The save runs
            // only when at least one group was written, so with a connection that uses neither,
            // nothing is stored.
            if (connection == null || connection.UseMyAccountSettingsForHost)
            {
                DataSourceService.UserSettings.PleasantPasswordServerWebUrl = txtServiceUrl.Text;
                DataSourceService.UserSettings.PleasantPasswordServerPort = (decimal)spinPort.Value;
            }
            if (connection == null || connection.UseMyAccountSettings)
            {
                DataSourceService.UserSettings.PleasantPasswordServerUserName = txtUsername.Text;
                DataSourceService.UserSettings.PleasantPasswordServerPassword = txtPassword.Password;
            }
            if (connection == null || connection.UseMyAccountSettings || connection.UseMyAccountSettingsForHost)
            {
                DataSourceService.SaveUserSettings();
            }
        }
        private void OnValueChange(object sender, EventArgs args)
        {
            // Ok is enabled when username, password and URL are all filled. With no connection it
            // is also enabled when the URL is filled, or when username and password are both empty
            // or both filled. For example, with no connection, username "a", an empty password and
            // an empty URL, every test fails and Ok is disabled; entering any URL enables it.
            butOk.Sensitive = (!string.IsNullOrEmpty(txtUsername.Text) && !string.IsNullOrEmpty(txtPassword.Password) && !string.IsNullOrEmpty(txtServiceUrl.Text))
                    || (connection == null &&
                        (
                            (string.IsNullOrEmpty(txtUsername.Text) == string.IsNullOrEmpty(txtPassword.Password))

                            || !string.IsNullOrEmpty(txtServiceUrl.Text)
                        )
                    );
        }
    }
}

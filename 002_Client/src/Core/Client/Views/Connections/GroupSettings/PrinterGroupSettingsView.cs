/*
 * Edits host, IP, domain, username and password on printer, device, server and workstation group
 * entries. The constructor binds the widgets, wraps the password field together with a visibility
 * button, and loads the stored values. OptionChanged enables the credential widgets only when the
 * credential source is Self. Save blanks every disabled credential entry before writing the fields
 * back, so those fields are stored empty.
 */
using System;
using Client.Helpers;
using Client.Interfaces;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.GroupSettings
{
    [EditorForTypeDescriptor(typeof(GroupPrinterConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupDeviceConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupServerConnectionTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(GroupWorkstationConnectionTypeDescriptor))]
    public class PrinterGroupSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        private Connection connection;
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtIp;
        /// <summary>
        /// Holds the credential widgets that OptionChanged enables or disables together and that
        /// Save blanks when they are disabled.
        /// </summary>
        [Builder.Object] private readonly SizeGroup grpCredentialConnectionID;
        private readonly PasswordEntry txtPassword;

        public PrinterGroupSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder(nameof(PrinterGroupSettingsView)))
        {
        }

        private PrinterGroupSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));

            // The PasswordEntry wraps the builder's password field and uses the same visibility
            // button.
            txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), builder.GetObject("butPasswordVisibility") as Button) { TouchConnection = this.connection };

            LoadSettings(connection);
        }

        public override bool Save()
        {
            // Each disabled Entry in the credential group is blanked first, so it is saved as an
            // empty string.
            foreach (var child in grpCredentialConnectionID.Widgets)
            {
                if (child is Entry entry)
                {
                    entry.Text = entry.Sensitive ? entry.Text : string.Empty;
                }
            }

            connection.GroupDetails.Host = txtHost.Text;
            connection.GroupDetails.IP = txtIp.Text;

            connection.HostDomain = txtDomain.Text;
            connection.GroupDetails.UserName = txtUsername.Text;
            connection.HostPassword = txtPassword.Password;

            return true;
        }

        public void OptionChanged(string optionName, object option)
        {
            // Only a CredentialConnectionID change that carries a CredentialSourceMode is handled.
            // Any other option leaves the widgets as they are.
            if (optionName == nameof(Connection.CredentialConnectionID) && option is CredentialSourceMode mode)
            {
                foreach (var child in grpCredentialConnectionID.Widgets)
                {
                    child.Sensitive = mode == CredentialSourceMode.Self;
                }
            }
        }

        private void LoadSettings(Connection connection)
        {
            txtHost.Text = connection.GroupDetails.Host;
            txtIp.Text = connection.GroupDetails.IP;
            txtUsername.Text = connection.HostUserName;
            txtPassword.Password = connection.HostPassword;
            txtDomain.Text = connection.HostDomain;
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            string password = UIManager.ShowPasswordGenerator(true, null);
            // A null or empty result from the generator keeps the current password.
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        private void ShowPossibleHost(object sender, EventArgs args)
        {
        }
    }
}

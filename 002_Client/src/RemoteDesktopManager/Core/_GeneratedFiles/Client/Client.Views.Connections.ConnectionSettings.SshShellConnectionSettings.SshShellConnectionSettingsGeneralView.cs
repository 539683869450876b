/*
 * Edits the host, port, username and password of an SSH shell connection. Other views notify it
 * through OptionChanged, which can disable the credential widgets or switch to a host repository;
 * host edits are broadcast through OptionChangeManager. The port lives in a field rather than a
 * widget, and the port button shows it as a number unless it is the default. Save validates the
 * host, blanks the values of disabled fields, then writes the fields to the connection.
 */
using Daldevel.RemoteDesktopManager.Business;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsGeneralView : BaseSshShellConnectionSettingsView, Interfaces.IOptionChangeAware
    {
        /// <summary>
        /// When the chosen port equals this value, the port button shows its translated default
        /// label instead of the number.
        /// </summary>
        private const int DEFAULT_PORT = 22;
        
        [Builder.ObjectAttribute]
        private readonly Entry txtHost;

        [Builder.ObjectAttribute]
        private readonly Entry txtUsername;

        [Builder.ObjectAttribute]
        private readonly Button butShowPassword;

        [Builder.ObjectAttribute]
        private readonly Button butPasswordGenerator;
        
        [Builder.ObjectAttribute]
        private readonly Button butBrowseHost;

        [Builder.ObjectAttribute]
        private readonly CheckButton ckbAlwaysAskPassword;

        [Builder.ObjectAttribute]
        private readonly Button butPort;

        [Builder.ObjectAttribute]
        private readonly SizeGroup grpCredentialConnectionID;
        
        /// <summary>
        /// Wraps the builder's txtPassword widget together with the show-password button; it is
        /// built by hand in the constructor rather than by Autoconnect.
        /// </summary>
        private readonly PasswordEntry txtPassword;
        /// <summary>
        /// Current port. A value of 0 or 22 keeps the default label when settings are loaded.
        /// </summary>
        private int port;

        
        
        public SshShellConnectionSettingsGeneralView(Connection connection)
            : this(connection, BuilderHelper.CreateBuilder())
        {
            
        }

        /// <summary>
        /// Set through OptionChanged; when true, Save accepts an empty host.
        /// </summary>
        private bool UseHostRepository { get; set; }
        
        private SshShellConnectionSettingsGeneralView(
            Connection connection,
            Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            
            var passwordVisibilityButton = new PasswordVisibilityButton(builder.GetRawOwnedObject(nameof(butShowPassword)));
            var password = builder.GetRawOwnedObject("txtPassword");
            // TouchConnection is set to the connection being edited.
            txtPassword = new PasswordEntry(password, butShowPassword) {TouchConnection = connection};

            LoadSettings(connection);
        }

        /// <summary>
        /// Handles two option names and ignores all others, as well as values of an unexpected
        /// type. For CredentialConnectionID, widgets in grpCredentialConnectionID are enabled only
        /// when the mode is None. For UseHostRepository, the host entry and browse button are
        /// disabled while the repository is in use.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "CredentialConnectionID":
	            {
		            if (option is CredentialSourceMode credentialSourceMode)
		            {
			            foreach (Widget widget in grpCredentialConnectionID.Widgets)
			            {
				            widget.Sensitive = credentialSourceMode == CredentialSourceMode.None;
			            }
		            }
		            break;
	            }
                case "UseHostRepository":
                {
                    if (option is bool useHostRepository)
                    {
                        UseHostRepository = useHostRepository;
                        txtHost.Sensitive =
                            butBrowseHost.Sensitive = !useHostRepository;
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Fails with an error only when the host is empty and no repository is used. Disabled
        /// fields are also cleared in the widgets, so the view shows what was saved, and a disabled
        /// host is saved as empty. With always-ask checked and password "x" in the entry, the saved
        /// password is the empty string.
        /// </summary>
        public override bool Save(Connection connection)
        {
            if (string.IsNullOrEmpty(txtHost.Text) && !UseHostRepository)
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // If Username is disabled, we don't want to save the field value
            txtUsername.Text = txtUsername.Sensitive ? txtUsername.Text : string.Empty;
            txtPassword.Password = txtPassword.Sensitive ? txtPassword.Password : string.Empty;

            connection.Terminal.Host = txtHost.Sensitive ? txtHost.Text : string.Empty;
            connection.Terminal.HostPort = port;

            connection.Terminal.Username = txtUsername.Text;
            connection.Terminal.AlwaysAskForPassword = ckbAlwaysAskPassword.Active;

            if (connection.Terminal.AlwaysAskForPassword)
            {
                txtPassword.Password = string.Empty;
            }

            connection.Terminal.Password = txtPassword.Password;

            return true;
        }

        private void LoadSettings(Connection connection)
        {
            this.txtHost.Text = connection.Terminal.Host;
            this.port = connection.Terminal.HostPort;
            // For example, 2222 sets the label to "2222", while 22 or 0 leaves the builder's
            // default label.
            if (port != DEFAULT_PORT && port > 0)
            {
                this.butPort.Label = connection.Terminal.HostPort.ToString();
            }
            this.txtUsername.Text = connection.Terminal.Username;
            this.txtPassword.Password = connection.Terminal.Password;

            this.ckbAlwaysAskPassword.Active = connection.Terminal.AlwaysAskForPassword;
        }
        
        private void OnBrowseHosts(object sender, System.EventArgs args)
        {
            var host = UIManager.SelectHost();

            if (!string.IsNullOrEmpty(host))
            {
                txtHost.Text = host;
            }
        }

        /// <summary>
        /// A result of -1 keeps the current port. Otherwise the new port is shown as a number, or
        /// as the default label when it equals 22.
        /// </summary>
        private void OnPortGenerator(object sender, System.EventArgs args)
        {
            var port = UIManager.GeneratePort(new int[] { this.port });
            
            this.port = port == -1 ? this.port : port;
            this.butPort.Label = this.port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : this.port.ToString();
        }
        
        /// <summary>
        /// Apply takes the port the user chose. Accept resets to the window's default port and the
        /// default label. Any other response leaves the port unchanged. The window is destroyed
        /// afterwards in every case.
        /// </summary>
        private void OnSelectPort(object sender, System.EventArgs args)
        {
            var portWindow = new PortSelectionWindow(DEFAULT_PORT, this.port);
            var port_null = LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture);

	        switch (portWindow.Run())
            {
                case (int)ResponseType.Apply:
                    this.port = portWindow.Port;
                    this.butPort.Label = this.port == DEFAULT_PORT ? port_null : this.port.ToString();
                    break;
                case (int)ResponseType.Accept:
                    this.port = portWindow.DefaultPort;
                    this.butPort.Label = port_null;
                    break;
            }

            portWindow.Destroy();
        }

        /// <summary>
        /// A null or empty result keeps the existing password.
        /// </summary>
        private void ShowPasswordGenerator(object sender, System.EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        /// <summary>
        /// All three password controls are disabled together while always-ask is on; Save then
        /// stores an empty password.
        /// </summary>
        private void OnAlwaysAskPasswordToggle(object sender, System.EventArgs args)
        {
            txtPassword.Sensitive = 
            butShowPassword.Sensitive = 
            butPasswordGenerator.Sensitive = !ckbAlwaysAskPassword.Active;
        }

        /// <summary>
        /// Broadcasts the host text on every change so other views can react.
        /// </summary>
        private void OnHostChanged(object sender, System.EventArgs args)
        {
            OptionChangeManager.SignalChanges(this, "Host", this.txtHost.Text);
        }
    }
}

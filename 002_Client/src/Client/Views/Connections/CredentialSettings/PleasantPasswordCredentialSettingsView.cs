using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// The page of a Pleasant Password Server credential entry: the server and the account that signs in to it, and the credential that gives
    /// the user name and password, chosen from the server with Select.
    /// </summary>
    [EditorForTypeDescriptor(typeof(PleasantPasswordCredentialResolverConnectionTypeDescriptor))]
    public class PleasantPasswordCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly Entry txtUrl = null;
        [Builder.Object] private readonly Entry txtPort = null;
        [Builder.Object] private readonly Entry txtUsername = null;
        [Builder.Object] private readonly Entry txtPassword = null;
        [Builder.Object] private readonly Entry txtCredentialID = null;
        [Builder.Object] private readonly Button butBrowseCredential = null;
        [Builder.Object] private readonly Label lblCredential = null;
        [Builder.Object] private readonly CheckButton chkPromptList = null;
        #endregion

        #region Fields
        private readonly Connection connection;
        #endregion

        #region Constructors
        public PleasantPasswordCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private PleasantPasswordCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            this.LoadSettings();
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            if (string.IsNullOrEmpty(this.txtUrl.Text) || !decimal.TryParse(this.txtPort.Text, out decimal _))
            {
                UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            this.Apply(this.connection.Credentials);
            this.connection.Credentials.PleasantPasswordServerCredentialID = this.chkPromptList.Active ? string.Empty : this.txtCredentialID.Text;
            this.connection.Credentials.PromptForCredential = this.chkPromptList.Active;
            return true;
        }

        private void Apply(CredentialsConnection credentials)
        {
            credentials.PleasantPasswordServerWebUrl = this.txtUrl.Text;
            credentials.PleasantPasswordServerPort = decimal.TryParse(this.txtPort.Text, out decimal port) ? port : credentials.PleasantPasswordServerPort;
            credentials.PleasantPasswordServerUserName = this.txtUsername.Text;
            credentials.PleasantPasswordServerPassword = this.txtPassword.Text;
        }

        private void LoadSettings()
        {
            var credentials = this.connection.Credentials;
            this.txtUrl.Text = credentials.PleasantPasswordServerWebUrl ?? string.Empty;
            this.txtPort.Text = credentials.PleasantPasswordServerPort.ToString();
            this.txtUsername.Text = credentials.PleasantPasswordServerUserName ?? string.Empty;
            this.txtPassword.Text = credentials.PleasantPasswordServerPassword ?? string.Empty;
            this.txtCredentialID.Text = credentials.PleasantPasswordServerCredentialID ?? string.Empty;
            this.chkPromptList.Active = credentials.PromptForCredential;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.txtCredentialID.Sensitive = this.butBrowseCredential.Sensitive = !this.chkPromptList.Active;
        }

        /// <summary>
        /// Lists the credentials of the server, signed in with the account of the page, and keeps the one chosen.
        /// </summary>
        private void OnBrowseCredential(object sender, EventArgs args)
        {
            var credentials = new CredentialsConnection();
            this.Apply(credentials);
            var result = UIService.ShowSelectPleasantPasswordServerEntry(credentials);
            if (result == null || result.Canceled)
            {
                return;
            }

            this.txtCredentialID.Text = result.ID;
            this.lblCredential.Text = result.Name;
        }
        #endregion
    }
}

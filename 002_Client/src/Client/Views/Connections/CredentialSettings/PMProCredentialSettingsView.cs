using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// The page of a Password Manager Pro credential entry: the server, the token that reads it (the entry's, or those of My account settings)
    /// and the resource's account that gives the credentials, chosen with Select.
    /// </summary>
    [EditorForTypeDescriptor(typeof(PMProCredentialResolverConnectionTypeDescriptor))]
    public class PMProCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly Entry txtUrl = null;
        [Builder.Object] private readonly Entry txtPort = null;
        [Builder.Object] private readonly CheckButton chkUseMyAccountTokens = null;
        [Builder.Object] private readonly Entry txtToken = null;
        [Builder.Object] private readonly Entry txtResource = null;
        [Builder.Object] private readonly Entry txtAccount = null;
        [Builder.Object] private readonly Button butBrowseAccount = null;
        [Builder.Object] private readonly CheckButton chkPromptList = null;
        #endregion

        #region Fields
        private readonly Connection connection;

        private string resourceID;

        private string accountID;
        #endregion

        #region Constructors
        public PMProCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private PMProCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            var credentials = connection.Credentials;
            this.txtUrl.Text = credentials.PMProWebUrl ?? string.Empty;
            this.txtPort.Text = credentials.PMProPort > 0 ? credentials.PMProPort.ToString() : string.Empty;
            this.chkUseMyAccountTokens.Active = credentials.HostCredentialSource == CredentialHostResolvingSource.OnPMPro;
            this.txtToken.Text = credentials.PMProAuthToken ?? string.Empty;
            this.txtResource.Text = credentials.PMProResourceName ?? string.Empty;
            this.txtAccount.Text = credentials.PMProAccountName ?? string.Empty;
            this.resourceID = credentials.PMProResourceID;
            this.accountID = credentials.PMProAccountID;
            this.chkPromptList.Active = credentials.PromptForCredential;
            this.txtResource.IsEditable = this.txtAccount.IsEditable = false;
            this.OnAccountSettingsToggle(null, EventArgs.Empty);
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            if (string.IsNullOrEmpty(this.txtUrl.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (!this.chkPromptList.Active && string.IsNullOrEmpty(this.accountID))
            {
                UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                return false;
            }

            this.Apply(this.connection.Credentials);
            this.connection.Credentials.PromptForCredential = this.chkPromptList.Active;
            return true;
        }

        private void Apply(CredentialsConnection credentials)
        {
            credentials.PMProWebUrl = this.txtUrl.Text;
            credentials.PMProPort = decimal.TryParse(this.txtPort.Text, out decimal port) ? port : 0;
            credentials.HostCredentialSource = this.chkUseMyAccountTokens.Active ? CredentialHostResolvingSource.OnPMPro : CredentialHostResolvingSource.MyAccountSetting;
            credentials.PMProAuthToken = this.txtToken.Text;
            credentials.PMProResourceID = this.resourceID;
            credentials.PMProResourceName = this.txtResource.Text;
            credentials.PMProAccountID = this.accountID;
            credentials.PMProAccountName = this.txtAccount.Text;
        }

        private void OnAccountSettingsToggle(object sender, EventArgs args)
        {
            this.txtToken.Sensitive = !this.chkUseMyAccountTokens.Active;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.butBrowseAccount.Sensitive = !this.chkPromptList.Active;
        }

        /// <summary>
        /// Lists the resources of the server and their accounts, read with the page's token, and keeps the account chosen.
        /// </summary>
        private void OnBrowseAccount(object sender, EventArgs args)
        {
            var credentials = new CredentialsConnection();
            this.Apply(credentials);
            var entry = UIService.ShowSelectPMProEntry(credentials);
            if (entry == null || entry.Canceled)
            {
                return;
            }

            this.resourceID = entry.ResourceID;
            this.accountID = entry.AccountID;
            this.txtResource.Text = entry.ResourceName;
            this.txtAccount.Text = entry.AccountName;
        }
        #endregion
    }
}

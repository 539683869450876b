using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// The page of a Kaspersky Password Manager credential entry: the account and master password that open the vault (or those of My account
    /// settings) and the account and credential that give the user name and password, chosen with Select.
    /// </summary>
    [EditorForTypeDescriptor(typeof(KasperskyCredentialResolverConnectionTypeDescriptor))]
    public class KasperskyCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings = null;
        [Builder.Object] private readonly Entry txtEmail = null;
        [Builder.Object] private readonly Entry txtPassword = null;
        [Builder.Object] private readonly Entry txtMasterPassword = null;
        [Builder.Object] private readonly Entry txtAccountID = null;
        [Builder.Object] private readonly Entry txtCredentialID = null;
        [Builder.Object] private readonly Button butBrowseAccount = null;
        [Builder.Object] private readonly Label lblAccount = null;
        [Builder.Object] private readonly CheckButton chkPromptList = null;
        #endregion

        #region Fields
        private readonly Connection connection;
        #endregion

        #region Constructors
        public KasperskyCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private KasperskyCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            var credentials = connection.Credentials;
            this.chkUseMyAccountSettings.Active = credentials.KasperskyUseMyAccountSettings;
            this.txtEmail.Text = credentials.KasperskyEmail ?? string.Empty;
            this.txtPassword.Text = credentials.KasperskyPassword ?? string.Empty;
            this.txtMasterPassword.Text = credentials.KasperskyMasterPassword ?? string.Empty;
            this.txtAccountID.Text = credentials.KasperskyAccountID ?? string.Empty;
            this.txtCredentialID.Text = credentials.KasperskyCredentialID ?? string.Empty;
            this.chkPromptList.Active = credentials.KasperskyAlwaysPromptWithList;
            this.OnAccountSettingsToggle(null, EventArgs.Empty);
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            if (!this.chkUseMyAccountSettings.Active && string.IsNullOrEmpty(this.txtEmail.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (!this.chkPromptList.Active && (string.IsNullOrEmpty(this.txtAccountID.Text) || string.IsNullOrEmpty(this.txtCredentialID.Text)))
            {
                UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                return false;
            }

            var credentials = this.connection.Credentials;
            credentials.KasperskyUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
            credentials.KasperskyEmail = this.txtEmail.Text;
            credentials.KasperskyPassword = this.txtPassword.Text;
            credentials.KasperskyMasterPassword = this.txtMasterPassword.Text;
            credentials.KasperskyAccountID = this.chkPromptList.Active ? string.Empty : this.txtAccountID.Text;
            credentials.KasperskyCredentialID = this.chkPromptList.Active ? string.Empty : this.txtCredentialID.Text;
            credentials.KasperskyAlwaysPromptWithList = this.chkPromptList.Active;
            return true;
        }

        private void OnAccountSettingsToggle(object sender, EventArgs args)
        {
            this.txtEmail.Sensitive = this.txtPassword.Sensitive = this.txtMasterPassword.Sensitive = !this.chkUseMyAccountSettings.Active;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.txtAccountID.Sensitive = this.txtCredentialID.Sensitive = this.butBrowseAccount.Sensitive = !this.chkPromptList.Active;
        }

        /// <summary>
        /// Opens the vault with the account of the page (or of My account settings) and lets the user choose one of its credentials.
        /// </summary>
        private void OnBrowseAccount(object sender, EventArgs args)
        {
            var settings = DataSourceService.UserSettings;
            bool mine = this.chkUseMyAccountSettings.Active;
            if (!KasperskyManager.Initialize(mine ? settings.KasperskyEmail : this.txtEmail.Text, mine ? settings.KasperskyPassword : this.txtPassword.Text, mine ? settings.KasperskyMasterPassword : this.txtMasterPassword.Text))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToRetrieveXCredentials, BusinessResources.CredentialResolverConnectionType_KasperskyPasswordManager));
                return;
            }

            var result = UIService.ShowSelectKasperskyPasswordManagerEntry();
            if (result.Canceled || result.SelectedCredentials == null)
            {
                return;
            }

            this.txtAccountID.Text = result.SelectedAccount.Id;
            this.txtCredentialID.Text = result.SelectedCredentials.Id;
            this.lblAccount.Text = result.SelectedAccount.Name;
        }
        #endregion
    }
}

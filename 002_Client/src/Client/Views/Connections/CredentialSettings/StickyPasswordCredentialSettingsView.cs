using System;
using System.Globalization;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// The page of a Sticky Password credential entry: the account that opens the vault and the account and credential that give the user
    /// name and password, chosen with Select.
    /// </summary>
    [EditorForTypeDescriptor(typeof(StickyPasswordCredentialResolverConnectionTypeDescriptor))]
    public class StickyPasswordCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly Entry txtUsername = null;
        [Builder.Object] private readonly Entry txtPassword = null;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptForPassword = null;
        [Builder.Object] private readonly Entry txtAccountID = null;
        [Builder.Object] private readonly Entry txtCredentialUsername = null;
        [Builder.Object] private readonly Button butBrowseAccount = null;
        [Builder.Object] private readonly Label lblAccount = null;
        [Builder.Object] private readonly CheckButton chkPromptList = null;
        #endregion

        #region Fields
        private readonly Connection connection;
        #endregion

        #region Constructors
        public StickyPasswordCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private StickyPasswordCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            var credentials = connection.Credentials;
            this.txtUsername.Text = credentials.StickyPasswordUsername ?? string.Empty;
            this.txtPassword.Text = credentials.StickyPasswordPassword ?? string.Empty;
            this.chkAlwaysPromptForPassword.Active = credentials.StickyPasswordAlwaysPromptForPassword;
            this.txtAccountID.Text = credentials.StickyPasswordAccountId == 0 ? string.Empty : credentials.StickyPasswordAccountId.ToString(CultureInfo.InvariantCulture);
            this.txtCredentialUsername.Text = credentials.StickyPasswordCredentialUsername ?? string.Empty;
            this.lblAccount.Text = credentials.StickyPasswordAccountName ?? string.Empty;
            this.chkPromptList.Active = credentials.StickyPasswordAlwaysPromptWithList;
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            if (string.IsNullOrEmpty(this.txtUsername.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (!this.chkPromptList.Active && !long.TryParse(this.txtAccountID.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long _))
            {
                UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                return false;
            }

            var credentials = this.connection.Credentials;
            credentials.StickyPasswordUsername = this.txtUsername.Text;
            credentials.StickyPasswordPassword = this.txtPassword.Text;
            credentials.StickyPasswordAlwaysPromptForPassword = this.chkAlwaysPromptForPassword.Active;
            credentials.StickyPasswordAccountId = long.TryParse(this.txtAccountID.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long id) ? id : 0;
            credentials.StickyPasswordCredentialUsername = this.txtCredentialUsername.Text;
            credentials.StickyPasswordAccountName = this.lblAccount.Text;
            credentials.StickyPasswordAlwaysPromptWithList = this.chkPromptList.Active;
            return true;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.txtAccountID.Sensitive = this.txtCredentialUsername.Sensitive = this.butBrowseAccount.Sensitive = !this.chkPromptList.Active;
        }

        /// <summary>
        /// Signs in with the account of the page and lets the user choose one of the vault's credentials.
        /// </summary>
        private void OnBrowseAccount(object sender, EventArgs args)
        {
            if (!StickyPasswordService.Initialize(this.txtUsername.Text, this.txtPassword.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.ConnectionFailed);
                return;
            }

            var result = UIService.ShowSelectStickyPasswordEntry(this.txtUsername.Text, this.txtPassword.Text, StickyPasswordService.GetAccounts(), this.lblAccount.Text);
            if (result.Canceled)
            {
                return;
            }

            this.txtAccountID.Text = result.AccountId.ToString(CultureInfo.InvariantCulture);
            this.txtCredentialUsername.Text = result.CredentialUsername;
            this.lblAccount.Text = StickyPasswordService.GetAccount(result.AccountId)?.Name ?? string.Empty;
        }
        #endregion
    }
}

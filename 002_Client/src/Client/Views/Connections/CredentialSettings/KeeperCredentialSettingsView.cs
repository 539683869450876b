using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// The page of a Keeper credential entry: the account that opens the vault (or the enterprise domain) and the record that gives the credentials,
    /// chosen from the vault with Select.
    /// </summary>
    [EditorForTypeDescriptor(typeof(KeeperCredentialResolverConnectionTypeDescriptor))]
    public class KeeperCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly CheckButton chkEnterprise = null;
        [Builder.Object] private readonly Entry txtEnterpriseDomain = null;
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings = null;
        [Builder.Object] private readonly Entry txtUsername = null;
        [Builder.Object] private readonly Entry txtPassword = null;
        [Builder.Object] private readonly CheckButton chkAlwaysPromptForPassword = null;
        [Builder.Object] private readonly Entry txtAccountID = null;
        [Builder.Object] private readonly Button butBrowseAccount = null;
        [Builder.Object] private readonly Label lblAccount = null;
        [Builder.Object] private readonly CheckButton chkPromptList = null;
        #endregion

        #region Fields
        private readonly Connection connection;
        #endregion

        #region Constructors
        public KeeperCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private KeeperCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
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
            if (this.chkEnterprise.Active ? string.IsNullOrEmpty(this.txtEnterpriseDomain.Text) : !this.chkUseMyAccountSettings.Active && string.IsNullOrEmpty(this.txtUsername.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (!this.chkPromptList.Active && string.IsNullOrEmpty(this.txtAccountID.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                return false;
            }

            var credentials = this.connection.Credentials;
            credentials.KeeperLoginType = this.chkEnterprise.Active ? KeeperLoginType.Enterprise : KeeperLoginType.MasterPassword;
            credentials.KeeperEnterpriseDomain = this.txtEnterpriseDomain.Text;
            credentials.KeeperUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
            credentials.KeeperUsername = this.txtUsername.Text;
            credentials.KeeperPassword = this.txtPassword.Text;
            credentials.KeeperAlwaysPromptForPassword = this.chkAlwaysPromptForPassword.Active;
            credentials.KeeperAccountId = this.chkPromptList.Active ? string.Empty : this.txtAccountID.Text;
            credentials.KeeperAlwaysPromptWithList = this.chkPromptList.Active;
            return true;
        }

        private void LoadSettings()
        {
            var credentials = this.connection.Credentials;
            this.chkEnterprise.Active = credentials.KeeperLoginType == KeeperLoginType.Enterprise;
            this.txtEnterpriseDomain.Text = credentials.KeeperEnterpriseDomain ?? string.Empty;
            this.chkUseMyAccountSettings.Active = credentials.KeeperUseMyAccountSettings;
            this.txtUsername.Text = credentials.KeeperUsername ?? string.Empty;
            this.txtPassword.Text = credentials.KeeperPassword ?? string.Empty;
            this.chkAlwaysPromptForPassword.Active = credentials.KeeperAlwaysPromptForPassword;
            this.txtAccountID.Text = credentials.KeeperAccountId ?? string.Empty;
            this.chkPromptList.Active = credentials.KeeperAlwaysPromptWithList;
            this.OnLoginTypeToggle(null, EventArgs.Empty);
        }

        private void OnLoginTypeToggle(object sender, EventArgs args)
        {
            this.txtEnterpriseDomain.Sensitive = this.chkEnterprise.Active;
            this.OnAccountSettingsToggle(sender, args);
        }

        private void OnAccountSettingsToggle(object sender, EventArgs args)
        {
            bool own = !this.chkEnterprise.Active && !this.chkUseMyAccountSettings.Active;
            this.txtUsername.Sensitive = this.txtPassword.Sensitive = this.chkAlwaysPromptForPassword.Sensitive = own;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.txtAccountID.Sensitive = this.butBrowseAccount.Sensitive = !this.chkPromptList.Active;
        }

        /// <summary>
        /// Opens the vault with the account of the page (or of My account settings) and lets the user choose its record.
        /// </summary>
        private void OnBrowseAccount(object sender, EventArgs args)
        {
            var loginType = this.chkEnterprise.Active ? KeeperLoginType.Enterprise : KeeperLoginType.MasterPassword;
            string userName = loginType == KeeperLoginType.Enterprise ? this.txtEnterpriseDomain.Text : this.chkUseMyAccountSettings.Active ? DataSourceService.UserSettings.KeeperUsername : this.txtUsername.Text;
            string password = this.chkUseMyAccountSettings.Active ? DataSourceService.UserSettings.KeeperPassword : this.txtPassword.Text;
            try
            {
                var (vault, records) = KeeperManager.GetAccounts(loginType, userName, password, this.connection.Credentials.KeeperUseAlternatePassword, this.connection);
                var result = UIService.ShowSelectKeeperEntry(vault, records, loginType, userName, password, this.connection.Credentials.KeeperUseAlternatePassword);
                if (result.Canceled || result.SelectedEntry == null)
                {
                    return;
                }

                this.txtAccountID.Text = result.SelectedEntry.Uid;
                this.lblAccount.Text = result.SelectedEntry.Title;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
                UIManager.ShowErrorMessage(e.Message);
            }
        }
        #endregion
    }
}

using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using PasswordManagerAccess.Dashlane;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    /// <summary>
    /// The page of a Dashlane credential entry: the account and device key that open the vault (or those of My account settings) and the
    /// vault's account that gives the credentials, chosen with Select.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DashlaneCredentialResolverConnectionTypeDescriptor))]
    public class DashlaneCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets
        [Builder.Object] private readonly CheckButton chkUseMyAccountSettings = null;
        [Builder.Object] private readonly Entry txtUsername = null;
        [Builder.Object] private readonly Entry txtPassword = null;
        [Builder.Object] private readonly Entry txtUki = null;
        [Builder.Object] private readonly Entry txtAccountID = null;
        [Builder.Object] private readonly Button butBrowseAccount = null;
        [Builder.Object] private readonly Label lblAccount = null;
        [Builder.Object] private readonly CheckButton chkPromptList = null;
        #endregion

        #region Fields
        private readonly Connection connection;
        #endregion

        #region Constructors
        public DashlaneCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private DashlaneCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            var credentials = connection.Credentials;
            this.chkUseMyAccountSettings.Active = credentials.DashlaneUseMyAccountSettings;
            this.txtUsername.Text = credentials.DashlaneUsername ?? string.Empty;
            this.txtPassword.Text = credentials.DashlanePassword ?? string.Empty;
            this.txtUki.Text = credentials.DashlaneUKI ?? string.Empty;
            this.txtAccountID.Text = credentials.DashlaneAccountID ?? string.Empty;
            this.chkPromptList.Active = credentials.DashlaneAlwaysPromptWithList;
            this.OnAccountSettingsToggle(null, EventArgs.Empty);
        }
        #endregion

        #region Methods
        public override bool Save()
        {
            if (!this.chkUseMyAccountSettings.Active && (string.IsNullOrEmpty(this.txtUsername.Text) || string.IsNullOrEmpty(this.txtPassword.Text)))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUsernameAndPasswordAreRequired);
                return false;
            }

            if (!this.chkPromptList.Active && string.IsNullOrEmpty(this.txtAccountID.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                return false;
            }

            var credentials = this.connection.Credentials;
            credentials.DashlaneUseMyAccountSettings = this.chkUseMyAccountSettings.Active;
            credentials.DashlaneUsername = this.txtUsername.Text;
            credentials.DashlanePassword = this.txtPassword.Text;
            credentials.DashlaneUKI = this.txtUki.Text;
            credentials.DashlaneAccountID = this.chkPromptList.Active ? string.Empty : this.txtAccountID.Text;
            credentials.DashlaneAlwaysPromptWithList = this.chkPromptList.Active;
            return true;
        }

        private void OnAccountSettingsToggle(object sender, EventArgs args)
        {
            this.txtUsername.Sensitive = this.txtPassword.Sensitive = this.txtUki.Sensitive = !this.chkUseMyAccountSettings.Active;
        }

        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.txtAccountID.Sensitive = this.butBrowseAccount.Sensitive = !this.chkPromptList.Active;
        }

        /// <summary>
        /// Opens the vault with the account of the page (or of My account settings) and lets the user choose its account.
        /// </summary>
        private void OnBrowseAccount(object sender, EventArgs args)
        {
            var settings = DataSourceService.UserSettings;
            bool mine = this.chkUseMyAccountSettings.Active;
            try
            {
                var vault = Vault.Open(mine ? settings.DashlaneUsername : this.txtUsername.Text, mine ? settings.DashlanePassword : this.txtPassword.Text, mine ? settings.DashlaneUki : this.txtUki.Text, new DashlaneUI());
                var account = UIService.SelectDashlaneEntry(vault);
                if (account == null)
                {
                    return;
                }

                this.txtAccountID.Text = account.Id;
                this.lblAccount.Text = account.Name;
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

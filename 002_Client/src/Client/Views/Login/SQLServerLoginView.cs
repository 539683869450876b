using System;
using Client.Helpers;
using Gtk;

namespace Client.Views.Login
{
    /// <summary>
    /// Asks for the credentials of a SQL Server data source, showing its database; with integrated security it starts from the account of the session.
    /// </summary>
    public class SQLServerLoginView : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblOfflinePrompt;
        [Builder.Object] private readonly Label lblUnlock;
        [Builder.Object] private readonly Label lblDatabase;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtDomain;
        #endregion

        #region Constructors
        public SQLServerLoginView(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity,
            bool isOfflinePrompt, bool isUnlockMode, bool rememberCredentialsVisible)
            : this(BuilderHelper.CreateBuilder())
        {
            if (integratedSecurity)
            {
                userName = string.IsNullOrEmpty(userName) ? Environment.UserName : userName;
                domain = string.IsNullOrEmpty(domain) ? Environment.UserDomainName : domain;
            }

            this.txtUserName.Text = userName ?? string.Empty;
            this.txtDomain.Text = domain ?? string.Empty;
            this.lblDatabase.Text = database ?? string.Empty;
            this.lblOfflinePrompt.Visible = isOfflinePrompt;
            this.lblUnlock.Visible = isUnlockMode;

            bool canChangeUser = userNameEditable && !isUnlockMode;
            this.txtUserName.IsEditable = canChangeUser;
            this.txtDomain.IsEditable = canChangeUser;

            if (canChangeUser && string.IsNullOrEmpty(this.txtUserName.Text))
            {
                this.txtUserName.GrabFocus();
            }
            else
            {
                this.txtPassword.GrabFocus();
            }
        }

        private SQLServerLoginView(Builder builder) : base(builder.GetRawOwnedObject("SQLServerLoginView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public string Domain => this.txtDomain.Text;

        public string Password => this.txtPassword.Text;

        public string UserName => this.txtUserName.Text;
        #endregion
    }
}

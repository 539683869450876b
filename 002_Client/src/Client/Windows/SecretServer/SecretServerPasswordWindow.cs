using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer;
using Gtk;
using System;

namespace Client.Windows.SecretServer
{
    /// <summary>
    /// Asks the credentials to sign in to Secret Server: organization, domain, user name, password, and the RADIUS password when the server asks for one.
    /// </summary>
    public class SecretServerPasswordWindow : Client.Windows.BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Entry txtDomain;
        [Builder.Object] private readonly Entry txtOrganization;
        [Builder.Object] private readonly Entry txtPassword;
        [Builder.Object] private readonly Entry txtRadiusPassword;
        [Builder.Object] private readonly Label lblRadiusPassword;
        [Builder.Object] private readonly Entry txtUsername;
        #endregion

        #region Constructor
        public SecretServerPasswordWindow(string organization, string domain, string username, bool useRadius) : this(organization, domain, username, useRadius, BuilderHelper.CreateBuilder())
        {
        }

        private SecretServerPasswordWindow(string organization, string domain, string username, bool useRadius, Builder builder) : base(builder.GetRawOwnedObject("SecretServerPasswordWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtOrganization.Text = organization ?? string.Empty;
            this.txtDomain.Text = domain ?? string.Empty;
            this.txtUsername.Text = username ?? string.Empty;
            this.txtRadiusPassword.Visible = useRadius;
            this.lblRadiusPassword.Visible = useRadius;
        }
        #endregion

        #region Properties
        public SecretServerCredential Credential => new SecretServerCredential
        {
            Organization = this.txtOrganization.Text.Trim(),
            Domain = this.txtDomain.Text.Trim(),
            UserName = this.txtUsername.Text.Trim(),
            Password = this.txtPassword.Text,
            RadiusPassword = this.txtRadiusPassword.Visible ? this.txtRadiusPassword.Text : null
        };
        #endregion

        #region UI Events
        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Ok);
            this.Hide();
        }
        #endregion
    }
}

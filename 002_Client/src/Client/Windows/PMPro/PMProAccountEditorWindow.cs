using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.PMPro
{
    /// <summary>
    /// Adds or edits a Password Manager Pro account: the user name, the workstation and the API token.
    /// </summary>
    public class PMProAccountEditorWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly Label lblUserName;
        [Builder.Object] private readonly Entry txtUserName;
        [Builder.Object] private readonly Label lblWorkstation;
        [Builder.Object] private readonly Entry txtWorkstation;
        [Builder.Object] private readonly Entry txtToken;
        [Builder.Object] private readonly Button butOk;

        private readonly PMProToken[] tokens;
        private readonly PMProToken currentToken;
        private readonly bool isNew;
        private readonly bool tokenOnly;
        #endregion

        #region Constructors
        public PMProAccountEditorWindow(PMProToken[] tokens, PMProToken currentToken, bool isNew, bool tokenOnly) : this(BuilderHelper.CreateBuilder())
        {
            this.tokens = tokens ?? new PMProToken[0];
            this.currentToken = currentToken;
            this.isNew = isNew;
            this.tokenOnly = tokenOnly;

            this.txtUserName.Text = currentToken?.UserName ?? string.Empty;
            this.txtWorkstation.Text = currentToken?.Workstation ?? string.Empty;
            this.txtToken.Text = currentToken?.Token ?? string.Empty;

            this.lblUserName.Visible = this.txtUserName.Visible = !tokenOnly;
            this.lblWorkstation.Visible = this.txtWorkstation.Visible = !tokenOnly;

            this.txtUserName.Changed += this.OnFieldChanged;
            this.txtWorkstation.Changed += this.OnFieldChanged;
            this.txtToken.Changed += this.OnFieldChanged;
            this.SetControlStates();
        }

        private PMProAccountEditorWindow(Builder builder) : base(builder.GetRawOwnedObject("PMProAccountEditorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public PMProToken PMProToken
        {
            get
            {
                var token = this.isNew || this.currentToken == null ? new PMProToken() : this.currentToken;

                if (!this.tokenOnly)
                {
                    token.UserName = this.txtUserName.Text.Trim();
                    token.Workstation = this.txtWorkstation.Text.Trim();
                }

                token.Token = this.txtToken.Text.Trim();

                return token;
            }
        }
        #endregion

        #region Methods
        private void SetControlStates()
        {
            var userName = this.txtUserName.Text.Trim();
            var workstation = this.txtWorkstation.Text.Trim();
            var duplicate = !this.tokenOnly && this.tokens.Any(token => token != this.currentToken
                && string.Equals(token.UserName, userName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(token.Workstation, workstation, StringComparison.OrdinalIgnoreCase));

            this.butOk.Sensitive = this.txtToken.Text.Trim().Length > 0 && (this.tokenOnly || userName.Length > 0) && !duplicate;
        }
        #endregion

        #region UI Events
        private void OnFieldChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }
        #endregion
    }
}

/*
 * Edits a connection's TeamPass* credential settings. The constructor wraps the API-key entry and
 * then calls LoadSettings, which copies the stored values into the widgets. Save checks the
 * required fields in a fixed order, warns about the first missing one and returns false; otherwise
 * it writes every value back and returns true. OnBrowseAccount fills the account name and ID from
 * a selection dialog, using the values currently typed, and the toggle handlers disable widgets
 * that the checkboxes make unused.
 */
using System;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Kernel;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(TeamPassCredentialResolverConnectionTypeDescriptor))]
    public class TeamPassCredentialSettingsView : BaseConnectionSettingsView
    {
        #region Widgets

        [Builder.Object] private readonly Gtk.Entry txtHost                     = null;
        [Builder.Object] private readonly Gtk.CheckButton chkUsePersonalCredentials = null;
        [Builder.Object] private readonly Gtk.Entry txtUsername                 = null;
        [Builder.Object] private readonly Gtk.Entry txtAccount                  = null;
        [Builder.Object] private readonly Gtk.Entry txtAccountID                = null;
        [Builder.Object] private readonly Gtk.Button butBrowseAccount           = null;
        [Builder.Object] private readonly Gtk.CheckButton chkPromptList         = null;
        [Builder.Object] private readonly Gtk.SizeGroup sgAccountSettings       = null;

        /// <summary>
        /// Wrapped in the constructor rather than bound by the builder, and it must exist before
        /// LoadSettings sets its Password.
        /// </summary>
        readonly Client.Views.Controls.PasswordEntry txtKey;

        #endregion

        /// <summary>
        /// The connection being edited; only Save writes its Credentials.
        /// </summary>
        readonly Connection connection;

        public TeamPassCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        TeamPassCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            var butKeyVisibility = new PasswordVisibilityButton(builder.GetRawOwnedObject("butKeyVisibility"));

            txtKey = new PasswordEntry(builder.GetRawOwnedObject("txtKey"), builder.GetObject("butKeyVisibility") as Button) { TouchConnection = this.connection };

            LoadSettings();
        }

        /// <summary>
        /// Checks run in this order: host, then the API key unless personal credentials are used,
        /// then the username, then the account unless the list prompt is on; nothing is written
        /// when any check fails.
        /// </summary>
        public override bool Save()
        {
            if (string.IsNullOrEmpty(txtHost.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            // The key is still saved below when personal credentials are on, whatever the entry
            // holds.
            if (this.chkUsePersonalCredentials.Active == false && string.IsNullOrEmpty(txtKey.Password))
            {
                UIManager.ShowWarningMessage(MsgResources.TheAPIKeyIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            if (this.chkPromptList.Active == false && string.IsNullOrEmpty(txtAccount.Text))
            {
                UIManager.ShowWarningMessage(MsgResources.AccountIsRequired);
                return false;
            }

            // With the list prompt on, the account name and ID are cleared in the widgets before
            // the write, so both stored account fields end up empty.
            if (this.chkPromptList.Active)
            {
                this.txtAccount.Text = this.txtAccountID.Text = string.Empty;
            }

            this.connection.Credentials.TeamPassHost = txtHost.Text;
            this.connection.Credentials.TeamPassApiKey = txtKey.Password;
            this.connection.Credentials.TeamPassUsePersonalCredential = this.chkUsePersonalCredentials.Active;
            this.connection.Credentials.TeamPassUsername = txtUsername.Text;
            this.connection.Credentials.TeamPassAccount = txtAccount.Text;
            this.connection.Credentials.TeamPassAccountID = txtAccountID.Text;
            this.connection.Credentials.TeamPassAlwaysPromptWithList = this.chkPromptList.Active;

            return true;
        }

        void LoadSettings()
        {
            txtHost.Text = this.connection.Credentials.TeamPassHost;
            txtKey.Password = this.connection.Credentials.TeamPassApiKey;
            this.chkUsePersonalCredentials.Active = this.connection.Credentials.TeamPassUsePersonalCredential;
            txtUsername.Text = this.connection.Credentials.TeamPassUsername;
            // Null stored account values load as empty text.
            txtAccount.Text = this.connection.Credentials.TeamPassAccount ?? string.Empty;
            txtAccountID.Text = this.connection.Credentials.TeamPassAccountID ?? string.Empty;
            this.chkPromptList.Active = this.connection.Credentials.TeamPassAlwaysPromptWithList;
        }

        /// <summary>
        /// Browsing for an account is disabled while the list prompt is on, since Save discards the
        /// account in that case.
        /// </summary>
        void OnPromptWithListToggle(object sender, EventArgs args)
        {
            this.butBrowseAccount.Sensitive = !this.chkPromptList.Active;
        }

        /// <summary>
        /// Every widget in sgAccountSettings is disabled while personal credentials are used.
        /// </summary>
        void OnAccountSettingsToggle(object sender, EventArgs args)
        {
            this.sgAccountSettings.Widgets.ForEach(widget => widget.Sensitive = !this.chkUsePersonalCredentials.Active);
        }

        /// <summary>
        /// Passes the current, unsaved host, key, username and personal-credential flag; a
        /// cancelled dialog leaves both account fields unchanged.
        /// </summary>
        void OnBrowseAccount(object sender, EventArgs args)
        {
            var result = UIService.ShowTeamPassCredentialsSelection(txtHost.Text, txtKey.Password, txtUsername.Text, this.chkUsePersonalCredentials.Active);

            if(result.Cancel) { return; }

            this.txtAccount.Text = result.AccountName;
            this.txtAccountID.Text = result.AccountID;
        }
    }
}

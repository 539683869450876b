/*
 * Edits the TrueKey fields of a connection's Credentials: email, password, account title, account
 * ID and the always-prompt-with-list flag. The constructor binds the widgets, wraps the password
 * field with its visibility button, and LoadSettings copies the stored values in. Save validates
 * the fields and writes them back. The browse handler fills the account title and ID from a
 * picker. The prompt-list check disables the account widgets, whose values Save clears while it is
 * on.
 */
using System;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using Client.Views.Controls;

namespace Client.Views.Connections.CredentialSettings
{
    [EditorForTypeDescriptor(typeof(TrueKeyCredentialResolverConnectionTypeDescriptor))]
    public class TrueKeyCredentialSettingsView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly Entry txtEmail;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Entry txtAccountID;
        [Builder.Object] private readonly CheckButton chkPromptList;
        [Builder.Object] private readonly SizeGroup sgAccount;

        private readonly PasswordEntry txtPassword;
        private readonly Connection connection;

        public TrueKeyCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder()) {}

        /// <summary>
        /// LoadSettings must follow Autoconnect and the PasswordEntry setup, because it writes to
        /// those widgets.
        /// </summary>
        private TrueKeyCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.connection = connection;

            new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));

            txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)),
                builder.GetObject("butPasswordVisibility") as Button)
            {
                TouchConnection = this.connection
            };

            LoadSettings();
        }

        /// <summary>
        /// Email and password are always required. An account title is required only when the
        /// prompt-list check is off. When the check is on, the title and ID are emptied before the
        /// copy, so the stored account fields end up empty.
        /// </summary>
        public override bool Save()
        {
            if (string.IsNullOrEmpty(txtEmail.Text) || string.IsNullOrEmpty(txtPassword.Password))
            {
                UIService.ShowErrorMessage(MsgResources.TheEmailAndPasswordAreRequired);
                return false;
            }

            if (!chkPromptList.Active && string.IsNullOrEmpty(txtAccount.Text))
            {
                UIService.ShowErrorMessage(MsgResources.ATrueKeyAccountMustBeSelected);
                return false;
            }

            if (chkPromptList.Active)
            {
                txtAccount.Text = txtAccountID.Text = string.Empty;
            }

            connection.Credentials.TrueKeyEmail = txtEmail.Text;
            connection.Credentials.TrueKeyPassword = txtPassword.Password;
            connection.Credentials.TrueKeyAccountTitle = txtAccount.Text;
            connection.Credentials.TrueKeyAccountID = txtAccountID.Text;
            connection.Credentials.TrueKeyAlwaysPromptWithList = chkPromptList.Active;

            return true;
        }

        private void LoadSettings()
        {
            txtEmail.Text = connection.Credentials.TrueKeyEmail;
            txtPassword.Password = connection.Credentials.TrueKeyPassword;
            txtAccount.Text = connection.Credentials.TrueKeyAccountTitle;
            txtAccountID.Text = connection.Credentials.TrueKeyAccountID;
            // Autoconnect has already connected the toggle handler, so a change of state here also
            // updates the account widgets' sensitivity.
            chkPromptList.Active = connection.Credentials.TrueKeyAlwaysPromptWithList;
        }

        /// <summary>
        /// Each widget in the account size group is disabled while the check is on.
        /// </summary>
        private void OnPromptWithListToggle(object sender, EventArgs args)
        {
            sgAccount.Widgets.ForEach(widget => widget.Sensitive = !chkPromptList.Active);
        }
        
        /// <summary>
        /// Querying accounts needs both email and password. Both are written into the connection's
        /// credentials before the picker opens, so they remain there even if the picker is canceled
        /// or Save never runs.
        /// </summary>
        private void OnBrowseAccount(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtEmail.Text) || string.IsNullOrEmpty(txtPassword.Password))
            {
                UIService.ShowErrorMessage(MsgResources.TheEmailAndPasswordAreRequired);
                return;
            }
            
            connection.Credentials.TrueKeyEmail = txtEmail.Text;
            connection.Credentials.TrueKeyPassword = txtPassword.Password;

            ISelectTrueKeyEntryResult result = UIService.ShowSelectTrueKeyEntry(connection.Credentials);

            // A cancel, or a result with no account, leaves both account boxes unchanged.
            if (result.Canceled)
            {
                return;
            }

            if (result.SelectedAccount == null)
            {
                return;
            }
            
            // Save validates the title; the ID is stored as the text of the account's Id.
            txtAccount.Text = result.SelectedAccount.Name;
            txtAccountID.Text = result.SelectedAccount.Id.ToString();
        }
    }
}

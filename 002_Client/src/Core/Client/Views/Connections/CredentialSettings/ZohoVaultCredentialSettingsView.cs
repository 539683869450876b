/*
 * Edits the ZohoVault fields of a connection's Credentials. These are the email, either a password
 * or an always-ask flag, the passphrase, and either a fixed account or an always-prompt-with-list
 * flag. The constructor binds the widgets, wraps the password and passphrase entries with their
 * visibility buttons, and then LoadSettings fills them. ValidateCredentials is shared by Save and
 * the browse handler. Browsing starts the vault through ZohoVaultService, lets the user pick an
 * account, and writes the account ID straight into the credentials; the account name waits in its
 * text box until Save.
 */
using System;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using PasswordManagerAccess.ZohoVault;
using Client.Helpers;
using Client.Views.Controls;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(ZohoVaultCredentialResolverConnectionTypeDescriptor))]
	public class ZohoVaultCredentialSettingsView : BaseConnectionSettingsView
	{
		[Builder.Object] private readonly Entry txtEmail;
		[Builder.Object] private readonly CheckButton chkAskPassword;
		[Builder.Object] private readonly Entry txtAccountName;
		[Builder.Object] private readonly CheckButton chkPromptList;
		[Builder.Object] private readonly SizeGroup sgPassword;
		[Builder.Object] private readonly SizeGroup sgAccount;

		private readonly PasswordEntry txtPassword;
		private readonly PasswordEntry txtPassphrase;
		private readonly Connection connection;

		public ZohoVaultCredentialSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder()) {}

		/// <summary>
		/// Each PasswordEntry gets its own visibility button. LoadSettings runs last because it
		/// writes to both entries.
		/// </summary>
		private ZohoVaultCredentialSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			this.Translate();

			this.connection = connection;

			new PasswordVisibilityButton(builder.GetRawOwnedObject("butPasswordVisibility"));
			new PasswordVisibilityButton(builder.GetRawOwnedObject("butPassphraseVisibility"));

			txtPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassword)),
				builder.GetObject("butPasswordVisibility") as Button)
			{
				TouchConnection = this.connection
			};

			txtPassphrase = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPassphrase)),
				builder.GetObject("butPassphraseVisibility") as Button)
			{
				TouchConnection = this.connection
			};

			LoadSettings();
		}

		/// <summary>
		/// The order is validation, then the account rule, then clearing, then the writes. This
		/// order ensures that a cleared password or account is what gets stored.
		/// </summary>
		public override bool Save()
		{
			if (!ValidateCredentials())
			{
				return false;
			}

			if (!chkPromptList.Active && string.IsNullOrEmpty(txtAccountName.Text))
			{
				UIService.ShowErrorMessage(MsgResources.YouMustSelectAnAccount);
				return false;
			}

			// When always-ask is on, the password is emptied so that none is kept in the
			// credentials.
			if (chkAskPassword.Active)
			{
				txtPassword.Password = string.Empty;
			}

			// Prompt-list clears both the account name and the ID. The ID has no widget and is
			// otherwise set only by OnBrowseAccount.
			if (chkPromptList.Active)
			{
				txtAccountName.Text = string.Empty;
				connection.Credentials.ZohoVaultAccountID = string.Empty;
			}

			connection.Credentials.ZohoVaultUsername = txtEmail.Text;
			connection.Credentials.ZohoVaultPassword = txtPassword.Password;
			connection.Credentials.ZohoVaultAlwaysPromptForPassword = chkAskPassword.Active;

			connection.Credentials.ZohoVaultPassphrase = txtPassphrase.Password;
			connection.Credentials.ZohoVaultAccountName = txtAccountName.Text;
			connection.Credentials.ZohoVaultAlwaysPromptWithList = chkPromptList.Active;

			return true;
		}

		/// <summary>
		/// The account ID has no widget, so it is not loaded here. It keeps its stored value until
		/// browsing or Save changes it.
		/// </summary>
		private void LoadSettings()
		{
			txtEmail.Text = connection.Credentials.ZohoVaultUsername;
			txtPassword.Password = connection.Credentials.ZohoVaultPassword;
			chkAskPassword.Active = connection.Credentials.ZohoVaultAlwaysPromptForPassword;

			txtPassphrase.Password = connection.Credentials.ZohoVaultPassphrase;
			txtAccountName.Text = connection.Credentials.ZohoVaultAccountName;
			chkPromptList.Active = connection.Credentials.ZohoVaultAlwaysPromptWithList;
		}

		/// <summary>
		/// Checks the email, then the password (skipped when always-ask is on), then the
		/// passphrase. It shows the first failure and returns false.
		/// </summary>
		private bool ValidateCredentials()
		{
			if (string.IsNullOrEmpty(txtEmail.Text))
			{
				UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
				return false;
			}

			if (!chkAskPassword.Active && string.IsNullOrEmpty(txtPassword.Password))
			{
				UIService.ShowErrorMessage(MsgResources.ThePasswordIsRequired);
				return false;
			}

			if (string.IsNullOrEmpty(txtPassphrase.Password))
			{
				UIService.ShowErrorMessage(MsgResources.ThePassphraseIsRequired);
				return false;
			}

			return true;
		}

		private void OnPasswordGenerator(object sender, EventArgs args)
		{
			string password = UIManager.ShowPasswordGenerator(true);
			txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
		}

		private void OnPassphraseGenerator(object sender, EventArgs args)
		{
			string password = UIManager.ShowPasswordGenerator(true);
			txtPassphrase.Password = !string.IsNullOrEmpty(password) ? password : txtPassphrase.Password;
		}

		private void OnAskPasswordToggle(object sender, EventArgs args)
		{
			sgPassword.Widgets.ForEach(widget => widget.Sensitive = !chkAskPassword.Active);
		}

		private void OnPromptWithListToggle(object sender, EventArgs args)
		{
			sgAccount.Widgets.ForEach(widget => widget.Sensitive = !chkPromptList.Active);
		}

		/// <summary>
		/// When always-ask is on, the password comes from a login dialog and is used only for this
		/// browse; it is not written to the credentials.
		/// </summary>
		private void OnBrowseAccount(object sender, EventArgs args)
		{
			if (!ValidateCredentials())
			{
				return;
			}

			string userPassword = txtPassword.Password;

			if (chkAskPassword.Active)
			{
				IZohoLoginResult loginResult = UIService.ShowZohoLogin();

				if (loginResult.Cancel)
				{
					return;
				}

				userPassword = loginResult.Password;
			}

			// A false result from InitializeVault ends the browse with nothing changed.
			if (!ZohoVaultService.InitializeVault(txtEmail.Text, userPassword, txtPassphrase.Password))
			{
				return;
			}

			// Email, password and passphrase are passed again to the account picker.
			ISelectedZohoVaultEntry entry = UIService.ShowSelectZohoVaulEntry(txtEmail.Text, userPassword, txtPassphrase.Password);

			if (entry.Canceled)
			{
				return;
			}

			Account account = entry.Account;

			if (account == null)
			{
				return;
			}

			// The ID reaches the credentials at once, even if Save never runs. The name reaches
			// them only through Save.
			connection.Credentials.ZohoVaultAccountID = account.Id;
			txtAccountName.Text = account.Name;
		}
	}
}

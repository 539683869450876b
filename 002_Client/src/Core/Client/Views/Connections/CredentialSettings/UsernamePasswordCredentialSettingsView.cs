/*
 * Edits a plain credential entry: user name, domain, password, mnemonic password, the
 * always-ask-password flag, and one-time-password settings shown in an embedded OTPSettingsView.
 * The constructor binds the widgets and fills them through LoadSettings. It then seeds the OTP
 * view from Credentials and MetaInformation and adds it to boxOTP. Save copies everything back
 * without validation and always returns true. The always-ask check disables the password widgets,
 * and each password change refreshes the strength meter.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.CredentialSettings
{
	[EditorForTypeDescriptor(typeof(DefaultCredentialResolverConnectionTypeDescriptor))]
	public class UsernamePasswordCredentialSettingsView : BaseConnectionSettingsView
	{
		[Builder.Object] private readonly Box boxOTP;
		[Builder.Object] private readonly Button butHidePassword;
		[Builder.Object] private readonly Button butPasswordGenerator;
		[Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
		[Builder.Object] private readonly Entry txtDomain;
		[Builder.Object] private readonly Entry txtUsername;
		[Builder.Object] private readonly Entry txtMnemonicPassword;

		private readonly PasswordEntry txtPassword;
		private readonly PasswordStrengthEntry passwordStrength;

		private readonly Connection credentialsConnection;
		private readonly OTPSettingsView otpSettingsView;

		public UsernamePasswordCredentialSettingsView(Connection credentialsConnection) : this(credentialsConnection, BuilderHelper.CreateBuilder()) {}

		private UsernamePasswordCredentialSettingsView(Connection credentialsConnection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
		{
			builder.Autoconnect(this);
			this.Translate();

			this.credentialsConnection = credentialsConnection;

			new PasswordVisibilityButton(builder.GetRawOwnedObject("butHidePassword"));
			
			// The PasswordEntry is paired with the same butHidePassword button that the visibility
			// helper wraps.
			txtPassword = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"),
				builder.GetObject("butHidePassword") as Button)
			{
				TouchConnection = this.credentialsConnection
			};

			passwordStrength = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"));

			// Runs before the OTP view exists, because LoadSettings only touches the entry widgets
			// above.
			LoadSettings(credentialsConnection);

			// Each stored OTP value is pushed into the view one property at a time. Save later
			// reads them back from those same properties.
			otpSettingsView = new OTPSettingsView(this.credentialsConnection);
			otpSettingsView.IsPrivate = this.credentialsConnection.IsPrivate;
			otpSettingsView.OTPAccount = this.credentialsConnection.Credentials.OTPQRCodeAccountName;
			otpSettingsView.OTPApplication = this.credentialsConnection.Credentials.OTPQRCodeApplicationName;
			otpSettingsView.OTPCodeSize = this.credentialsConnection.Credentials.OTPCodeSize;
			otpSettingsView.OTPHashAlgorithm = this.credentialsConnection.Credentials.OTPHashAlgorithm;
			otpSettingsView.OTPKey = this.credentialsConnection.Credentials.OTPKey;
			otpSettingsView.OTPTimeStep = this.credentialsConnection.Credentials.OTPTimeStep;
			otpSettingsView.OTPRecoveryCodes = this.credentialsConnection.MetaInformation.OTPRecoveryCodes;

			boxOTP.Add(otpSettingsView);
		}

		public override bool Save()
		{
			credentialsConnection.Credentials.UserName = txtUsername.Text;
			credentialsConnection.Credentials.Domain = txtDomain.Text;
			credentialsConnection.Credentials.Password = txtPassword.Password;
			credentialsConnection.Credentials.MnemonicPassword = txtMnemonicPassword.Text;
			credentialsConnection.Credentials.PromptForPassword = chkAlwaysAskPassword.Active;

			// When the OTP view reports an OTPCredentialId, the inline OTP fields are reset to
			// defaults: empty names and key, time step 30, six digits and SHA1. Recovery codes are
			// left untouched in this branch.
			if (!string.IsNullOrEmpty(otpSettingsView.OTPCredentialId))
			{
				credentialsConnection.Credentials.OTPQRCodeAccountName = string.Empty;
				credentialsConnection.Credentials.OTPQRCodeApplicationName = string.Empty;
				credentialsConnection.Credentials.OTPKey = string.Empty;
				credentialsConnection.Credentials.OTPTimeStep = 30;
				credentialsConnection.Credentials.OTPCodeSize = OTPCodeSize.SixDigits;
				credentialsConnection.Credentials.OTPHashAlgorithm = OTPHashAlgorithm.SHA1;
			}
			else
			{
				credentialsConnection.Credentials.OTPQRCodeAccountName = otpSettingsView.OTPAccount;
				credentialsConnection.Credentials.OTPQRCodeApplicationName = otpSettingsView.OTPApplication;
				// Spaces are stripped from the key, so ABCD EFGH is saved as ABCDEFGH.
				credentialsConnection.Credentials.OTPKey = otpSettingsView.OTPKey.Replace(" ", string.Empty);
				credentialsConnection.Credentials.OTPTimeStep = otpSettingsView.OTPTimeStep;
				credentialsConnection.Credentials.OTPCodeSize = otpSettingsView.OTPCodeSize;
				credentialsConnection.Credentials.OTPHashAlgorithm = otpSettingsView.OTPHashAlgorithm;
				// Recovery codes are kept in MetaInformation, not in Credentials.
				credentialsConnection.MetaInformation.OTPRecoveryCodes = otpSettingsView.OTPRecoveryCodes;
			}

			return true;
		}

		private void LoadSettings(Connection connection)
		{
			txtUsername.Text = connection.Credentials.UserName;
			txtDomain.Text = connection.Credentials.Domain;
			txtPassword.Password = connection.Credentials.Password;
			txtMnemonicPassword.Text = connection.Credentials.MnemonicPassword;
			chkAlwaysAskPassword.Active = connection.Credentials.PromptForPassword;
			// Called directly so that sensitivity matches the loaded flag even when setting Active
			// emitted no toggled signal, as happens when it stays false.
			OnAlwaysAskPassword(this, EventArgs.Empty);
		}

		private void ShowPasswordGenerator(object sender, EventArgs args)
		{
			// A null or empty result keeps the current password.
			string password = UIManager.ShowPasswordGenerator(true);
			txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
		}

		/// <summary>
		/// While the check is on, the password entry, its visibility button and the generator
		/// button are disabled. Save still writes whatever password the entry holds.
		/// </summary>
		private void OnAlwaysAskPassword(object sender, EventArgs args)
		{
			butHidePassword.Sensitive = !chkAlwaysAskPassword.Active;
			butPasswordGenerator.Sensitive = !chkAlwaysAskPassword.Active;
			txtPassword.Sensitive = !chkAlwaysAskPassword.Active;
		}

		/// <summary>
		/// Recomputes the strength meter from the current password on each change.
		/// </summary>
		private void OnPasswordChanged(object sender, EventArgs args)
		{
			passwordStrength.SetPasswordStrength(txtPassword.Password);
		}
	}
}

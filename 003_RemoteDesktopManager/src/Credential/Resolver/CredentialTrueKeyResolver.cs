/*
 * Resolves a user name and password from a local password manager vault. With the list flag on,
 * interactive mode shows a selection and uses the chosen account. Otherwise the vault is opened
 * through the UI, and the account whose numeric Id matches the stored account ID is used. After
 * the mode checks, a cancellation, an empty vault or a missing account throws
 * UserCancelConnectionException instead of returning false. InjectDynamicValue presets the account
 * ID and turns the list off.
 */
using Daldevel.RemoteDesktopManager.Log;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.UITasks;
using PasswordManagerAccess.TrueKey;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.UI.Forms.Controls;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialTrueKeyResolver : CredentialResolver
	{
		
		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			if (this.CredentialResolveMode ==  Daldevel.RemoteDesktopManager.CredentialResolveMode.Disabled)
			{
				return false;
			}

			base.Execute(credConnection, owner, destination);

			CredentialsConnection credentialConnection = credConnection.Credentials;

			if (credentialConnection.TrueKeyAlwaysPromptWithList)
			{
				// Only DisplayResultOnFailure may show the list; other modes return false before
				// any UI is shown.
				if (this.CredentialResolveMode != Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
				{
					return false;
				}

				var result = Kernel.UIService.ShowSelectTrueKeyEntry(credentialConnection);

				if (result.Canceled)
				{
					throw new Business.UserCancelConnectionException();
				}

				// A dialog that closes without a selection is treated like a cancel.
				if (result.SelectedAccount == null)
				{
					throw new Business.UserCancelConnectionException();
				}

				this.UserName = result.SelectedAccount.Username;
				this.Password = result.SelectedAccount.Password;
			}
			else
			{
				var openresult = Kernel.UIService.ShowTrueKeyUI(credentialConnection);

				// A null Vault means the vault was not opened, and that is treated as a cancel.
				if (openresult.Vault == null)
				{
					throw new Business.UserCancelConnectionException();
				}

				Account[] accounts = openresult.Vault.Accounts;

				if (accounts == null || accounts.Length < 1)
				{
					throw new Business.UserCancelConnectionException();
				}

				// Ids are compared as text, e.g. Id 17 matches a stored "17". The first match
				// wins.
				Account wantedAccount = accounts.FirstOrDefault(
									  a =>
									  {
										  Int32 id = a.Id;
										  return (id.ToString().ToLowerInvariant() == credentialConnection.TrueKeyAccountID.ToLowerInvariant());
									  });

				if (wantedAccount == null)
				{
					throw new Business.UserCancelConnectionException();
				}

				this.UserName = wantedAccount.Username;
				this.Password = wantedAccount.Password;

			}

			return true;
		}

		/// <summary>
		/// A dynamic value on the connection means InjectDynamicValue supplies the account ID, so
		/// no list is reported.
		/// </summary>
		public override bool HasPromptForCredentials(Connection connection)
		{
			if (!String.IsNullOrEmpty(connection.CredentialDynamicValue))
			{
				return false;
			}

			return this.credentialsConnection.TrueKeyAlwaysPromptWithList;
		}

		public CredentialTrueKeyResolver(CredentialsConnection credentialsConnection)
			: base(credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
		{
		}

		public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			String dynamicValue = Business.CredentialResolver.GetCredentialDynamicValue(owner, destination);

			if (owner == null || credentialConnection == null || String.IsNullOrEmpty(dynamicValue))
			{
				return;
			}

			credentialConnection.TrueKeyAccountID = dynamicValue;
			credentialConnection.TrueKeyAlwaysPromptWithList = false;
		}
	}
}

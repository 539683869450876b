/*
 * Resolves an account name and password from a privileged account service. Execute first gets an
 * auth token. With host resolving set to OnPMPro, it uses the only token in user settings, or asks
 * the user to pick when there are several; otherwise it resolves a local token from the stored
 * one. The token is written onto the credential settings. An optional prompt then chooses the
 * resource and account, and the service returns the name and password for those settings.
 * InjectDynamicValue presets the resource and account IDs from a "resourceId.accountId" value.
 */
using Daldevel.RemoteDesktopManager.CredentialRepository.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialPMProResolver : CredentialResolver
	{
		public CredentialPMProResolver(CredentialsConnection credentialsConnection)
			: base(credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
		{
		}

		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			if (this.CredentialResolveMode == Daldevel.RemoteDesktopManager.CredentialResolveMode.Disabled)
			{
				return false;
			}

			base.Execute(credConnection, owner, destination);

			string token;
			CredentialsConnection cred = credConnection.Credentials;

			if (cred.HostCredentialSource == CredentialHostResolvingSource.OnPMPro)
			{
				PMProToken[] pmProTokenArray =
					Kernel.DataSourceService.UserSettings.PMProTokenArray;

				// Zero tokens fail, exactly one is used without asking, and more than one needs
				// interactive mode so the user can choose.
				if (pmProTokenArray.Length == 1)
				{
					token = pmProTokenArray[0].Token;
				}
				else if (pmProTokenArray.Length > 1)
				{
					if (this.CredentialResolveMode != Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
					{
						return false;
					}

					// A null selection means the user canceled.
					Business.PMProToken pmTokenSelected = Kernel.UIService.ShowSelectPMProAccount();
					if (pmTokenSelected == null)
					{
						return false;
					}

					token = pmTokenSelected.Token;
				}
				else
				{
					return false;
				}
			}
			else
			{
				token = Kernel.PMProService.ResolveLocalToken(cred.PMProAuthToken);
			}

			if (token == null)
			{
				return false;
			}
		
			// The resolved token replaces the stored one on the same settings object that
			// GetAccountName and GetPassword receive below.
			cred.PMProAuthToken = token;

			if (cred.PromptForCredential)
			{
				if (this.CredentialResolveMode != Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
				{
					return false;
				}

				Services.ISelectPMProEntry entry = Kernel.UIService.ShowSelectPMProEntry(cred);
				if (entry.Canceled)
				{
					return false;
				}

				// The picked resource and account are written onto the settings, so they stay on
				// that object after this call.
				cred.PMProResourceName = entry.ResourceName;
				cred.PMProResourceID = entry.ResourceID;
				cred.PMProAccountName = entry.AccountName;
				cred.PMProAccountID = entry.AccountID;
			}

			// An empty name or password fails. On success the domain is cleared, since this source
			// supplies none.
			string localUsername = Kernel.PMProService.GetAccountName(cred);
			if (String.IsNullOrEmpty(localUsername))
			{
				return false;
			}

			string localPassword = Kernel.PMProService.GetPassword(cred);
			if (String.IsNullOrEmpty(localPassword))
			{
				return false;
			}

			this.UserName = localUsername;
			Domain = String.Empty;
			Password = localPassword;

			return true;
		}

		/// <summary>
		/// A dynamic value on the connection means InjectDynamicValue provides the IDs, so no
		/// prompt is reported.
		/// </summary>
		public override bool HasPromptForCredentials(Connection connection)
		{
			if (!String.IsNullOrEmpty(connection.CredentialDynamicValue))
			{
				return false;
			}


			return credentialsConnection.PromptForCredential;
		}

		public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			String dynamicValue = Business.CredentialResolver.GetCredentialDynamicValue(owner, destination);

			if (owner == null || credentialConnection == null || String.IsNullOrEmpty(dynamicValue))
			{
				return;
			}

			// For example "12.34" gives resource 12 and account 34. An ID that contains a dot
			// produces more than two parts, and nothing changes.
			String[] ids = dynamicValue.Split(new char[] { '.' });

			if (ids.Length != 2)
			{
				return;
			}

			credentialConnection.PMProResourceID = ids[0];
			credentialConnection.PMProAccountID = ids[1];
			credentialConnection.PromptForCredential = false;
		}
	}
}

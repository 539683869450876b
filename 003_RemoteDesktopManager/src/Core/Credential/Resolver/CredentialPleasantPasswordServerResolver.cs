/*
 * Resolves a user name and password from an entry on a remote password server. Execute opens a
 * reader over the credential settings. If prompting is on or no entry ID is stored, it lets the
 * user pick an entry, then reads the password and the entry record by that ID. InjectDynamicValue
 * runs separately: it presets the ID from the owner's dynamic value and clears
 * PromptForCredential, so a later Execute skips the picker.
 */
using PassMan.Client.ServiceModels;
using System;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialPleasantPasswordServerResolver : CredentialResolver
	{
		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			if (this.CredentialResolveMode == Daldevel.RemoteDesktopManager.CredentialResolveMode.Disabled)
			{
				return false;
			}

			// The base call only records an analytics event, and it comes after the Disabled
			// check, so a disabled resolve records nothing.
			base.Execute(credConnection, owner, destination);

			CredentialsConnection credential = credConnection.Credentials;

			// The reader is disposed when the block ends, and that includes each early return
			// inside it.
			using (PleasantPasswordServerReader reader = new PleasantPasswordServerReader(credential))
			{
				// A null Uri fails the resolve. ShowErrorMessage suppresses the message under
				// TerminateSessionOnFailure.
				if (reader.Uri == null)
				{
					this.ShowErrorMessage(MsgResources.UnableToConnectToPleasantPasswordServerPleaseVerifySettingsAndTryAgain);
					return false;
				}

				if (credential.PromptForCredential || String.IsNullOrEmpty(credential.PleasantPasswordServerCredentialID))
				{
					// Only DisplayResultOnFailure may show the picker; every other mode fails here
					// instead of waiting on UI.
					if (this.CredentialResolveMode != Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
					{
						return false;
					}

					// The chosen ID is written back onto the credential settings object. A
					// canceled picker stores null here.
					credential.PleasantPasswordServerCredentialID = PromptForCredential(credential);
				}

				// The password is read before the entry record, and both use the same ID. A null
				// from either call fails with no message.
				string passwd = reader.GetCredentialPassword(credential.PleasantPasswordServerCredentialID);
				if (passwd == null)
				{
					return false;
				}

				SCredential cred = reader.GetCredential(credential.PleasantPasswordServerCredentialID);
				if (cred == null)
				{
					return false;
				}

				this.UserName = cred.Username;
				this.Password = passwd;
			}

			return true;
		}

		public CredentialPleasantPasswordServerResolver(CredentialsConnection credentialsConnection)
			: base(credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
		{
		}

		/// <summary>
		/// Shows the entry picker and returns the selected entry's ID, or null when the user
		/// cancels.
		/// </summary>
		public static String PromptForCredential(CredentialsConnection credential)
		{
			Core.ISelectPleasantPasswordServerEntry entry = Kernel.UIService.ShowSelectPleasantPasswordServerEntry(credential);

			if (entry.Canceled)
			{
				return null;
			}

			return entry.ID;
		}

		public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			String dynamicValue = Business.CredentialResolver.GetCredentialDynamicValue(owner, destination);

			// An empty dynamic value leaves the settings untouched. GetCredentialDynamicValue
			// already returns an empty string for a null owner, so the owner check is a second
			// guard.
			if (owner == null || credentialConnection == null || String.IsNullOrEmpty(dynamicValue))
			{
				return;
			}

			credentialConnection.PleasantPasswordServerCredentialID = dynamicValue;
			credentialConnection.PromptForCredential = false;
		}

		
	}
}

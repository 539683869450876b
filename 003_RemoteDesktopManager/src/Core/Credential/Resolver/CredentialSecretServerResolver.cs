/*
 * Resolves credentials from a remote secret vault once a license check passes. Execute chooses the
 * secret ID in this order: a filter name (expanded through VariableManager) wins over the stored
 * ID; if both are empty, the user picks from a list in interactive mode. It then fetches the
 * secret. In private-key mode it builds a key, applies it to the owner's protocol settings and
 * lets stored override fields replace the user name and domain. Otherwise it copies user name,
 * domain and password, optionally trimming the domain. InjectDynamicValue presets the stored ID
 * from the owner's dynamic value.
 */
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.UI.Forms;
using Daldevel.RemoteDesktopManager.UITasks;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialSecretServerResolver : CredentialResolver
	{
		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			// The license check runs before the Disabled check. An unlicensed resolve is logged
			// and then throws UserCancelConnectionException, even when resolution is disabled.
			if (!RegistrationManager.IsLicensed(ProductLicense.ProductTypes.SecretServer, true))
			{
				LogManager.LogInvalidLicense(credConnection, ProductLicense.ProductTypes.SecretServer);
				throw new Business.UserCancelConnectionException();
			}

			if (this.CredentialResolveMode == Daldevel.RemoteDesktopManager.CredentialResolveMode.Disabled)
			{
				return false;
			}

			base.Execute(credConnection, owner, destination);

			CredentialsConnection cred = credConnection.Credentials;

			using (SecretServerReader reader = new SecretServerReader(credConnection.Credentials))
			{
				// A proxy that is not connected fails quietly.
				if (!reader.Proxy.IsConnected)
				{
					return false;
				}

				String secretID = cred.SecretServerSecretId;

				String secretName = VariableManager.ExpandVariables(cred.SecretServerFilter);

				// The stored ID is checked for existence up front only when there is no filter.
				// With a filter, secretID is overwritten below, so the stored ID is not used.
				if (String.IsNullOrEmpty(secretName) && !String.IsNullOrEmpty(cred.SecretServerSecretId) && !reader.Proxy.IsSecretIdExists(credConnection.Credentials.SecretServerSecretId))
				{
					Kernel.UIService.ShowErrorMessage(MsgResources.CredentialNotFound, false);
					return false;
				}

				//if a filter secret name/paths is found or multiple selection is used
				if (!String.IsNullOrEmpty(secretName))
				{
					// The filter, a secret name or path, is looked up by name. An empty result
					// shows a not-found message containing the expanded name.
					secretID = reader.Proxy.GetIDByName(secretName);

					if (String.IsNullOrEmpty(secretID))
					{
						Kernel.UIService.ShowErrorMessage(String.Format(MsgResources.UnableToFindSecretNameX, secretName), false);
						return false;
					}
				}

				// With neither a filter nor a stored ID, only DisplayResultOnFailure shows the
				// selection list. A canceled selection yields no ID and fails.
				if (String.IsNullOrEmpty(secretName) && String.IsNullOrEmpty(cred.SecretServerSecretId))
				{
					if (this.CredentialResolveMode != Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
					{
						return false;
					}

					secretID = this.GetSecretID(cred, reader);

					if (String.IsNullOrEmpty(secretID))
					{
						return false;
					}
				}

				SecretServer.SecretServerGetCredentialsResult credResult = reader.Proxy.GetCredentials(secretID);

				//Might be null in case of session close for instance
				if (credResult == null)
				{
					return false;
				}

				// A non-empty ErrorMessage is logged silently, shown to the user, and then the
				// resolve fails.
				if (!string.IsNullOrEmpty(credResult.ErrorMessage))
				{
					LogManager.LogSilentError("SecretServer returned error " + credResult.ErrorMessage, true);
					Kernel.UIService.ShowErrorMessage(credResult.ErrorMessage, false);
					return false;
				}

				if (cred.SecretServerCredentialMode == SecretServerCredentialMode.PrivateKey)
				{
					// Key data and passphrase both come from the secret, so the passphrase prompt
					// is turned off.
					DataPrivateKey pKey = new DataPrivateKey();
					pKey.PrivateKeyData = credResult.PrivateKey;
					pKey.PrivateKeyType = PrivateKeyType.OpenSSH;
					pKey.PrivateKeyPassPhrase = credResult.PrivateKeyPassword;
					pKey.PrivateKeyPromptForPassPhrase = false;
					this.DataPrivateKey = pKey;

					//apply key on all tab if valid
					ConnectionTypeDescriptor descriptor = ConnectionTypeManager.Find(owner);
					// The case mapping is the same as in CredentialPrivateKeyResolver. Connection
					// types not listed receive the key only through the DataPrivateKey property.
					if (descriptor != null && descriptor.SupportPrivateKey)
					{
						switch (owner.ConnectionType)
						{
							case ConnectionType.SSHShell:
                            case ConnectionType.Telnet:
                            case ConnectionType.SFtp:
                                owner.Terminal.SetPrivateKey(pKey);
								break;
							case ConnectionType.FileTransferProtocol:
							case ConnectionType.S3:
								owner.Ftp.SetPrivateKey(pKey);
								break;
							case ConnectionType.SSHTunnel:
								owner.Putty.SetPrivateKey(pKey);
								break;
							case ConnectionType.SecureFileTransferProtocol:
								owner.Scp.SetPrivateKey(pKey);
								break;
							case ConnectionType.Webdav:
								owner.WebDav.SetPrivateKey(pKey);
								break;
						}
					}

					this.DataPrivateKey = pKey;
					// Non-empty override fields on the settings win over the secret's user name
					// and domain. In this mode the password is taken from the override field even
					// when that field is empty.
					this.UserName = String.IsNullOrEmpty(cred.SecretServerPrivateKeyModeUsername) ? credResult.Username : cred.SecretServerPrivateKeyModeUsername;
					this.Domain = String.IsNullOrEmpty(cred.SecretServerPrivateKeyModeDomain) ? credResult.Domain : cred.SecretServerPrivateKeyModeDomain;
					this.Password = cred.SecretServerPrivateKeyModePassword;
				}
				else
				{
					this.UserName = credResult.Username;
					String domain = credResult.Domain;

					//Trim the domain if need be
					if (!String.IsNullOrEmpty(domain) && cred.SecretServerTrimMachineDomainAfterFirstDot)
					{
						// Keeps the text before the first dot, e.g. "corp.example.local" becomes
						// "corp"; a domain with no dot is unchanged.
						domain = domain.Split(new char[] { '.' })[0];
					}

					this.Domain = domain;
					this.Password = credResult.Password;
				}

				return true;
			}
		}

		public CredentialSecretServerResolver(CredentialsConnection credentialsConnection)
			: base(credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
		{
		}

		/// <summary>
		/// Shows the selection list over the already open reader and returns the chosen secret's
		/// numeric ID as text, or null when no entry comes back.
		/// </summary>
		private String GetSecretID(CredentialsConnection credentialConnection, SecretServerReader reader)
		{
			SecretServerEntry entry = Kernel.UIService.ShowSelectSecretServerEntry(credentialConnection, reader);
			if (entry != null)
			{
				return entry.SecretId.ToString();
			}
			return null;
		}

		public override void InjectDynamicValue(CredentialsConnection credentialConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			String dynamicValue = Business.CredentialResolver.GetCredentialDynamicValue(owner, destination);

			if (owner == null || credentialConnection == null || String.IsNullOrEmpty(dynamicValue))
			{
				return;
			}

			// The injected ID only takes effect while no filter is set, because Execute prefers
			// the filter.
			credentialConnection.SecretServerSecretId = dynamicValue;
			credentialConnection.PromptForCredential = false;
		}
	}
}

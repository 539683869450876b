/*
 * Takes the user name and password from the private-key override fields of the credential
 * settings. When the owner's connection type supports keys, it also pushes the key built by
 * ToPrivateKey into the settings group that matches the owner's connection type. It never prompts,
 * and Execute returns true whenever the mode is not Disabled.
 */
using Daldevel.RemoteDesktopManager.CredentialRepository.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialPrivateKeyResolver : CredentialResolver
	{
		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
		{
			if (this.CredentialResolveMode == Daldevel.RemoteDesktopManager.CredentialResolveMode.Disabled)
			{
				return false;
			}

			base.Execute(credConnection, owner, destination);

			CredentialsConnection credential = credConnection.Credentials;

			this.UserName = credential.PrivateKeyOverrideUsername;
			this.Password = credential.PrivateKeyOverridePassword;

			//apply key on all tab if valid
			ConnectionTypeDescriptor descriptor = Kernel.ConnectionTypeService.Find(owner);
			// Types missing from the switch get no key even when the descriptor supports keys.
			// SSHShell, Telnet and SFtp share the Terminal settings, and FileTransferProtocol and
			// S3 share the Ftp settings.
			if (descriptor != null && descriptor.SupportPrivateKey)
			{
				switch (owner.ConnectionType)
				{
					case ConnectionType.SSHShell:
                    case ConnectionType.Telnet:
                    case ConnectionType.SFtp:
                        owner.Terminal.SetPrivateKey(credential.ToPrivateKey());
						break;
					case ConnectionType.FileTransferProtocol:
					case ConnectionType.S3:
						owner.Ftp.SetPrivateKey(credential.ToPrivateKey());
						break;
					case ConnectionType.SSHTunnel:
						owner.Putty.SetPrivateKey(credential.ToPrivateKey());
						break;
					case ConnectionType.SecureFileTransferProtocol:
						owner.Scp.SetPrivateKey(credential.ToPrivateKey());
						break;
					case ConnectionType.Webdav:
						owner.WebDav.SetPrivateKey(credential.ToPrivateKey());
						break;
				}
			}

			// Success does not depend on whether a key was applied or whether the override fields
			// held any values.
			return true;
		}

		public override bool HasPromptForCredentials(Connection connection)
		{
			return false;
		}

		public CredentialPrivateKeyResolver(CredentialsConnection credentialsConnection)
			: base(credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
		{
		}
	}
}

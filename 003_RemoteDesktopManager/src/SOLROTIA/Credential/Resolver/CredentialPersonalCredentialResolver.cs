/*
 * Resolves credentials indirectly, through a personal connection the owner references by ID for
 * the tab being resolved. Execute looks that connection up in the data source engine and clones
 * it. A data entry's user fields are read through ResolveDataEntry; any other connection is handed
 * to CredentialTypeManager.ResolveCredentials, and the inner resolver's results and permission
 * flags are copied back. HasPromptForCredentials looks the personal connection up in the private
 * vault engine instead, and asks ConnectionTypeManager whether its host prompts.
 */
using Daldevel.RemoteDesktopManager.CredentialRepository.Enums;
using Daldevel.RemoteDesktopManager.Managers;


namespace Daldevel.RemoteDesktopManager.Business
{
	public class CredentialPersonalCredentialResolver : CredentialResolver
	{
		public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
		{
            Connection personalConnection;
            // Each tab has its own personal connection ID; Default and any other destination use
            // the owner's top-level ID.
            if (destination == CredentialRepositoryDestination.GatewayTab)
            {
                personalConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.RDP.GatewayPersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.VpnTab)
            {
                personalConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.VPN.PersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.ToolsTab)
            {
                personalConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.Tools.PersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.DataEntryTab)
            {
                personalConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.DataEntry.PersonalConnectionID);
            }
            else
            {
                personalConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.PersonalConnectionID);
            }

			// Personal credential might be null when owning a connection null Personal credential with the "use personal credential" flag on (e.g: recorded macro)
			if (personalConnection == null)
			{
				// A missing personal connection still counts as success, with every result
				// property left unset.
				return true;
			}

			// Resolve a copy
			personalConnection = personalConnection.Clone(true, true);
			//hold on the dataentry has no credentials, but the DataEntryContent

			if (personalConnection.ConnectionType == ConnectionType.DataEntry)
			{
				// A data entry is read directly through ResolveDataEntry instead of through
				// another resolver.
				return ResolveDataEntry(personalConnection);
			}
			// The current resolve mode is passed down, so the inner resolver follows the same
			// prompting rules. A null resolver fails this resolve.
			Business.CredentialResolver credentialResolver = CredentialTypeManager.ResolveCredentials(personalConnection, owner, destination, this.CredentialResolveMode,true);
            if (credentialResolver == null)
			{
				return false;
			}

			UserName = credentialResolver.UserName;
			Domain = credentialResolver.Domain;

			Password = credentialResolver.Password;
			AssociatedEmail = credentialResolver.AssociatedEmail;
			UPN = credentialResolver.UPN;

			// The permission flags are taken from the inner resolver, so its restrictions carry
			// over to this result.
			CanUseInsecure = credentialResolver.CanUseInsecure;
			CanViewPassword = credentialResolver.CanViewPassword;
			CanUsePassword = credentialResolver.CanUsePassword;

			return true;
		}

		public override bool HasPromptForCredentials(Connection connection)
		{
			Connection personalConnection;

			// For a data entry connection the ID comes from its data entry settings. This lookup
			// uses the private vault engine, not the data source engine that Execute uses.
			if(connection.ConnectionType == ConnectionType.DataEntry)
			{
				personalConnection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.DataEntry.PersonalConnectionID);
			}
			else
			{
				personalConnection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.PersonalConnectionID);
			}


			// Personal credential might be null when owning a connection null Personal credential with the "use personal credential" flag on (e.g: recorded macro)
			if (personalConnection == null)
			{
				return false;
			}

			return ConnectionTypeManager.GetHostHasPromptForCredentials(personalConnection);
		}

        public CredentialPersonalCredentialResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, Daldevel.RemoteDesktopManager.CredentialResolveMode.DisplayResultOnFailure)
        {
        }
	}
}

/*
 * Resolves credentials for a connection that inherits them from its parent groups. Execute walks
 * the inherited groups from the last array element to the first, and the first group carrying
 * credentials or a credentials override supplies the result. The winning group is cloned and any
 * override is applied to the clone only. If the group links to another credential entry,
 * SetPrivateKey sets up the private key and the link is then prepared through
 * CredentialTypeManager. GetCredentialInfo reads values from either the group details or the host
 * fields, and SetCredentialValues copies them onto the resolver. HasPromptForCredentials repeats
 * the same walk to decide whether resolving would prompt.
 */
using System.Security;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialInheritedResolver : CredentialResolver
    {

        public CredentialInheritedResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.DialogBox)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            // For an RD gateway, or for an RDP connection resolving its gateway credentials,
            // custom gateway settings replace the owner's inherited mode. This writes to the owner
            // itself, not to a copy, and the value is used just below.
            if (owner.ConnectionType == ConnectionType.RDGatewayServer || (owner.ConnectionType == ConnectionType.RDPConfigured && destination == CredentialRepositoryDestination.RDGateway))
            {
                if (owner.RDP != null && owner.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.CustomSettings)
                    owner.CredentialInheritedMode = owner.RDP.GatewayCredentialInheritedMode;
            }

            bool mustBeFolder = true;

            //Special Case in Session: we want to force parent of the connection, by passing the group it self
            if (owner.CredentialInheritedMode != CredentialInheritedMode.Manual && owner.CredentialInheritedMode == CredentialInheritedMode.Hoisting)
                mustBeFolder = false;

            // Only Hoisting mode lets the lookup include the connection's non-folder parent. Every
            // other mode restricts it to folders.
            Connection[] inheritedgroups = GroupConnectionTypeManager.GetInheritedGroups(owner, mustBeFolder);

            // Walking from the end of the array means the last qualifying group wins, and the loop
            // stops at the first match.
            for (int i = inheritedgroups.Length - 1; i > -1; i--)
            {
                Connection group = inheritedgroups[i];


                if (group != null)
                {
                    CredentialInfo info = GetCredentialInfo(group);

                    // A group qualifies if it links to a credential entry, stores a username or
                    // password of its own, or carries a credentials override.
                    if (!string.IsNullOrEmpty(group.CredentialConnectionID) || !string.IsNullOrEmpty(info.UserName) || !string.IsNullOrEmpty(info.Password) || 
                        ConnectionOverrideManager.HasCredentialsOverride(group, OverrideMode.Override))
                    {
                        // A group linked to this fixed ID is skipped unless it has a credentials
                        // override, and the search moves on to the next group.
                        if (group.CredentialConnectionID == "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF" && !ConnectionOverrideManager.HasCredentialsOverride(group, OverrideMode.Override))
                            continue;

                        // Overrides are applied to a clone so the stored group is never changed by
                        // resolution.
                        Connection cgroup = group.Clone(true, false);

                        if (ConnectionOverrideManager.HasOverride(cgroup, OverrideMode.Override))
                        {
                            ConnectionOverrideManager.ApplyOverride(cgroup, OverrideMode.Override, true);
                            // After an override the values are read again from the clone, because
                            // the override may have replaced the username, password or link.
                            info = GetCredentialInfo(cgroup);
                        }

                        // Returning false here stops the walk and leaves no credentials set on the
                        // resolver.
                        if (cgroup.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                        {
                            //Ask
                            return false;
                        }

                        // With no linked entry, the group's own values are the answer. A domain
                        // override takes the domain from the clone's meta information.
                        if (string.IsNullOrEmpty(cgroup.CredentialConnectionID))
                        {
                            if (cgroup.DomainOverrideType == DomainOverrideType.Override)
                                info.Domain = cgroup.MetaInformation.Domain;

                            SetCredentialValues(info);
                            return true;
                        }

                        // The private key is set up before the link is prepared. SetPrivateKey may
                        // clear CredentialConnectionID on the clone, and in that case
                        // PrepareCredentials receives an empty ID.
                        SetPrivateKey(cgroup);

                        CredentialTypeManager.PrepareCredentials(cgroup, cgroup.CredentialConnectionID, CredentialRepositoryDestination.Session, cgroup.CredentialPrivateVaultSearchString, CredentialResolveMode, owner);

                        // Values are read again from the clone so anything the preparation placed
                        // on it is returned.
                        info = GetCredentialInfo(cgroup);

                        if (cgroup.DomainOverrideType == DomainOverrideType.Override)
                            info.Domain = cgroup.MetaInformation.Domain;

                        SetCredentialValues(info);

                        return true;
                    }
                }
            }

            // If no inherited group supplies credentials, the result is still true and no values
            // are set.
            return true;
        }

        /// <summary>
        /// Uses the same group walk as Execute to decide whether resolving would prompt the user.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            bool mustBeFolder = true;

            //Special Case in Session: we want to force parent of the connection, by passing the group it self
            if (connection.CredentialInheritedMode != CredentialInheritedMode.Manual && connection.CredentialInheritedMode == CredentialInheritedMode.Hoisting)
                mustBeFolder = false;

            Connection[] inheritedgroups = GroupConnectionTypeManager.GetInheritedGroups(connection, mustBeFolder);

            for (int i = inheritedgroups.Length - 1; i > -1; i--)
            {
                Connection group = inheritedgroups[i];

                if (group != null)
                {

                    // Unlike Execute, this check reads the group details directly and accepts any
                    // override, not only a credentials override.
                    if (!string.IsNullOrEmpty(group.CredentialConnectionID) || !string.IsNullOrEmpty(group.GroupDetails.UserName) || !string.IsNullOrEmpty(group.GroupDetails.Password) ||
                        ConnectionOverrideManager.HasOverride(group, OverrideMode.Override))
                    {
                        if (group.CredentialConnectionID == "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF" && !ConnectionOverrideManager.HasCredentialsOverride(group, OverrideMode.Override))
                            continue;

                        Connection cgroup = group.Clone(true, false);

                        if(ConnectionOverrideManager.HasOverride(group, OverrideMode.Override))
                            ConnectionOverrideManager.ApplyOverride(cgroup, OverrideMode.Override, true);


                        // The first qualifying group decides the answer, which comes from its
                        // connection type once the override has been applied.
                        return ConnectionTypeService.GetHostHasPromptForCredentials(cgroup);
                    }
                }
            }

            // If no group qualifies, prompting is assumed.
            return true;
        }

        /// <summary>
        /// Builds a CredentialInfo from a connection. Email, UPN and CanUseInsecure are always
        /// copied. Username, domain and password come from the group details for a meta-information
        /// group that is not the general type, and from the host fields otherwise.
        /// </summary>
        private CredentialInfo GetCredentialInfo(Connection clone)
        {
            CredentialInfo info = new CredentialInfo();
            info.AssociatedEmail = clone.MetaInformation.AssociatedEmail;
            info.UPN = clone.MetaInformation.UPN;
            info.CanUseInsecure = clone.Credentials.CanUseInsecure;

            if (clone.ConnectionType == ConnectionType.MetaInformation && clone.GroupDetails.GroupType != GroupConnectionType.GeneralMetaInfo)
            {
                info.UserName = clone.GroupDetails.UserName;
                info.Domain = clone.GroupDetails.Domain;
                info.Password = clone.GroupDetails.Password;

                return info;
            }

            info.UserName = clone.HostUserName;
            info.Domain = clone.HostDomain;
            info.Password = clone.HostPassword;

            return info;
        }

        private void SetCredentialValues(CredentialInfo info)
        {
            // A null info leaves every credential property on the resolver unchanged.
            if (info == null)
                return;

            UserName = info.UserName;
            Domain = info.Domain;
            Password = info.Password;

            AssociatedEmail = info.AssociatedEmail;
            UPN = info.UPN;

            CanUseInsecure = info.CanUseInsecure;
            CanViewPassword = info.CanViewPassword;
            CanUsePassword = info.CanUsePassword;
        }

        /// <summary>
        /// Finds the private-key connection selected by the connection's credential ID and stores
        /// the key in DataPrivateKey. It returns without setting anything when no private-key
        /// connection is found.
        /// </summary>
        private void SetPrivateKey(Connection connection)
        {
            Connection privKeyConnection = null;

            // For this ID the private-key entry is looked up by name, using the search string
            // after variable replacement. If no entry matches, PersonalConnectionID becomes null
            // and the lookup below finds nothing.
            if (connection.CredentialConnectionID == "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC")
            {
                connection.PersonalConnectionID = PrivateConnectionManager.FindConnectionIDByName(VariableManager.ReplaceVariables(connection.CredentialPrivateVaultSearchString, connection), ConnectionType.PrivateKey, CredentialResolverConnectionType.PrivateKey)?.GetConnectionID(false);
            }

            switch (connection.CredentialConnectionID)
            {
                // These two IDs have no private-key connection, so privKeyConnection stays null
                // and the method returns.
                case "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F":
                case "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF":
                    break;
                case "245A4245-48E7-4DF5-9C4C-11861D8E1F81":
                    privKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PersonalConnectionID);
                    break;
                    
                case "9F3C3BCF-068A-4927-B996-CA52154CAE3B":
                    privKeyConnection = TemplateService.CreateMyPersonalCredentials(false);

                    break;
                case "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA":
                    // Builds a private-key connection from the connection's own credentials. The
                    // type is set to None so that the inline branch below handles it.
                    privKeyConnection = new Connection();
                    privKeyConnection.ConnectionType = ConnectionType.PrivateKey;
                    privKeyConnection.Credentials = connection.Credentials.Clone();
                    privKeyConnection.Credentials.CredentialType = CredentialResolverConnectionType.None; // Because we are going to check it after
                    break;
                case "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC":
                    privKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.PersonalConnectionID);
                    break;
                default:
                    // Any other ID is treated as the ID of a stored connection.
                    privKeyConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.CredentialConnectionID);
                    break;
            }

            if (privKeyConnection == null)
                return;

            // Only a connection of type PrivateKey can supply a key, so any other type is ignored.
            if (privKeyConnection.ConnectionType != ConnectionType.PrivateKey)
                return;

            if (privKeyConnection.Credentials.CredentialType == CredentialResolverConnectionType.None)
            {
                // Saving to a string, replacing variables against the connection and loading again
                // gives a copy with the variables filled in. The stored entry is left untouched.
                privKeyConnection = SerializationManager.LoadObjectFromString<Connection>(VariableManager.ReplaceVariables(SerializationManager.SaveObjectToString(privKeyConnection), connection), false);

                var credOverride = ConnectionOverrideManager.GetConnectionOverride(privKeyConnection, OverrideMode.Override);
                if (credOverride != null)
                {
                    if (credOverride.CredentialsConnection != null)
                    {
                        // An override that carries its own credentials connection supplies the key
                        // directly.
                        DataPrivateKey = credOverride.CredentialsConnection.Credentials.ToPrivateKey();
                    }
                    else
                    {
                        // Otherwise a temporary private-key connection is built with the
                        // override's link fields and prepared in DialogBox mode, and the key is
                        // taken from the prepared result.
                        Connection c = ConnectionService.CreateConnectionDynamicInstance(ConnectionType.PrivateKey, false);
                        c.CredentialConnectionID = credOverride.CredentialConnectionID;
                        c.CredentialConnectionGroup = credOverride.CredentialConnectionGroup;
                        c.CredentialDynamicDescription = credOverride.CredentialDynamicDescription;
                        c.CredentialDynamicValue = credOverride.CredentialDynamicValue;
                        c.PersonalConnectionID = credOverride.PersonalCredentialConnectionID;

                        c.PamCredentialID = credOverride.PamCredentialId;
                        c.PamCredentialName = credOverride.PamCredentialName;
                        
                        c.Credentials = credOverride.Credentials;

                        var connection1 = ConnectionManager.Prepare(c, true, false, false, true, true, false, CredentialResolveMode.DialogBox);

                        DataPrivateKey = connection1.Credentials.ToPrivateKey();
                    }
                }
                else
                {
                    DataPrivateKey = privKeyConnection.Credentials.ToPrivateKey();
                }
            }
            else if (PrivateKeyManager.IsExternalCredential(privKeyConnection))  //if it's an external provider we need to extract the password
            {
                // An external private-key credential is resolved through its own resolver on a
                // full clone of the connection. The result is then copied field by field into a
                // new DataPrivateKey.
                CredentialInfo credentialInfo = CredentialTypeManager.GetCredentialResolved(connection.Clone(true, true), privKeyConnection.ID.ToString(), CredentialRepositoryDestination.Session, CredentialResolveMode);

                DataPrivateKey = new DataPrivateKey
                {
                    PrivateKeyOverridePassword = credentialInfo.Password,
                    PrivateKeyOverrideUsername = credentialInfo.UserName,
                    PrivateKeyOverrideDomain = credentialInfo.Domain,
                    PrivateKeyConnectionID = credentialInfo.PrivateKeyConnectionID,
                    PrivateKeyFileName = credentialInfo.PrivateKeyFileName,
                    PrivateKeyData = credentialInfo.PrivateKeyData,
                    PrivateKeyPassPhrase = credentialInfo.PrivateKeyPassPhrase,
                    PrivateKeyPromptForPassPhrase = credentialInfo.PrivateKeyPromptForPassPhrase,
                    PrivateKeyType = (PrivateKeyType)credentialInfo.PrivateKeyType
                };

                // Clearing the link stops the caller from resolving the external entry a second
                // time through PrepareCredentials.
                connection.CredentialConnectionID = string.Empty;
            }
        }
    }
}

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class CredentialTypeManager
    {
        #region Methods
        public static CredentialInfo GetCredentialResolved(Connection connection, string connectionId, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode = CredentialResolveMode.None, Connection parentConnection = null, string groupName = null)
        {
            return CredentialTypeService.GetCredentialResolved(connection, connectionId, destination, resolveMode, parentConnection, groupName);
        }

        public static void PrepareCredentials(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString, CredentialResolveMode resolveMode, Connection owner)
        {
            CredentialTypeService.PrepareCredentials(connection, credentialConnectionID, destination, privateVaultSearchString, resolveMode, owner);
        }

        public static CredentialResolver GetResolver(CredentialsConnection credentialsConnection, CredentialResolveMode resolveMode = CredentialResolveMode.DisplayResultOnFailure) => CredentialTypeService.GetResolver(credentialsConnection, resolveMode);

        public static CredentialResolver ResolveCredentials(Connection credential, Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode resolveMode, bool injectDynamicValue) => CredentialTypeService.ResolveCredentials(credential, owner, destination, resolveMode, injectDynamicValue);
        #endregion

        public static void ApplyCredentialEntry(Connection credentialEntry, Connection connection) => CredentialTypeService.ApplyCredentialEntry(credentialEntry, connection);

        public static CredentialResolverConnectionTypeDescriptor Find(Connection connection)
        {
            return CredentialTypeService.Find(connection);
        }

        public static CredentialResolverConnectionTypeDescriptor Find(CredentialResolverConnectionType credentialType, string subType)
        {
            return CredentialTypeService.Find(credentialType, subType);
        }

        public static Connection GetInheritedCredentialConnection(Connection connection)
        {
            return CredentialTypeService.GetInheritedCredentialConnection(connection);
        }

        public static bool SupportPrivateKey(Connection connection)
        {
            return CredentialTypeService.SupportPrivateKey(connection);
        }

        public static bool SupportCredentialDynamicValue(string credentialConnectionID, bool isPrivate = false)
        {
            return CredentialTypeService.SupportCredentialDynamicValue(credentialConnectionID, isPrivate);
        }

        public static CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection owner, Connection credential, string value, string description)
        {
            return CredentialTypeService.BrowseDynamicValue(owner, credential, value, description);
        }
    }
}

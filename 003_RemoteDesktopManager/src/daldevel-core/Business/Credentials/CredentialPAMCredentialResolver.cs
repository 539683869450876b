/*
 * Resolves credentials through the PAM credential service for connection types that support it,
 * and signals every failure by throwing UserCancelConnectionException instead of returning false.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPAMCredentialResolver : Business.CredentialResolver
    {
        public CredentialPAMCredentialResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Enabled)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            // Unlike the other resolvers here, Disabled mode cancels the connection rather than
            // returning false.
            if (this.CredentialResolveMode == CredentialResolveMode.Disabled)
            {
                throw new UserCancelConnectionException();
            }

            var descriptor = ConnectionTypeManager.Find(owner);
            if (!descriptor.SupportPAMCredential)
            {
                LogManager.LogDebug("Invalid entry type used with PAM credential mode");
                throw new UserCancelConnectionException();
            }

            base.Execute(credConnection, owner, destination);
            AnalyticsService.AddCredentialConnectionEvent("PAM-Mode");

            // On success, the username, domain and password from the service are copied to the
            // resolver; a false result cancels the connection.
            if (CredentialService.ResolvePamCredentials(owner, out var username, out var password, out var domain))
            {
                this.UserName = username;
                this.Domain = domain;
                this.Password = password;
                return true;
            }

            throw new UserCancelConnectionException();
        }
    }
}

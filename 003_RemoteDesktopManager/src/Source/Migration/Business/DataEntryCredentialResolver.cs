/*
 * Resolves credentials from the connection's own data entry. It accepts only an owner of type
 * DataEntry and copies that entry's user name, domain, password, associated email and UPN into the
 * resolver's result fields.
 */
using Daldevel.RemoteDesktopManager.AddOn.Controls;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DataEntryCredentialResolver : CredentialResolver
    {
        #region Constructors

        public DataEntryCredentialResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.Command) { }
        #endregion

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            // Both checks return false before base.Execute and the analytics event, so a rejected
            // owner records nothing.
            if (owner == null)
            {
                return false;
            }

            if (owner.ConnectionType != ConnectionType.DataEntry)
            {
                return false;
            }

            base.Execute(credConnection, owner, destination);
            Kernel.AnalyticsService.AddCredentialConnectionEvent("DataEntry-Mode");

            UserName = owner.DataEntry.UserName;
            Domain = owner.DataEntry.Domain;
            Password = owner.DataEntry.Password;

            AssociatedEmail = owner.MetaInformation.AssociatedEmail;
            UPN = owner.MetaInformation.UPN;

            return true;
        }
    }
}

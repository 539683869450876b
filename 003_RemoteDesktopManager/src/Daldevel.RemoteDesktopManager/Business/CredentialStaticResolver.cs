namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves a credential entry that keeps its user name, domain and password itself.
    /// </summary>
    public class CredentialStaticResolver : CredentialResolver
    {
        #region Constructors
        public CredentialStaticResolver(CredentialsConnection credentialsConnection, CredentialResolveMode credentialResolveMode = CredentialResolveMode.DisplayResultOnFailure)
            : base(credentialsConnection, credentialResolveMode)
        {
        }
        #endregion

        #region Methods
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination)
        {
            if (credConnection == null)
            {
                return false;
            }

            base.Execute(credConnection, owner, destination);

            this.UserName = credConnection.UserName;
            this.Domain = credConnection.Domain;
            this.Password = credConnection.Password;
            this.AssociatedEmail = credConnection.MetaInformation.AssociatedEmail;
            this.UPN = credConnection.MetaInformation.UPN;
            return true;
        }
        #endregion
    }
}

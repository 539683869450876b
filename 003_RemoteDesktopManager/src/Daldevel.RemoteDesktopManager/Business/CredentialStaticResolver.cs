namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves a credential entry that keeps its user name, domain and password itself (in its Credentials, where the Username / Password page saves them).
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

            this.UserName = credConnection.Credentials.UserName;
            this.Domain = credConnection.Credentials.Domain;
            this.Password = credConnection.Credentials.Password;
            this.AssociatedEmail = credConnection.MetaInformation.AssociatedEmail;
            this.UPN = credConnection.MetaInformation.UPN;
            return true;
        }
        #endregion
    }
}

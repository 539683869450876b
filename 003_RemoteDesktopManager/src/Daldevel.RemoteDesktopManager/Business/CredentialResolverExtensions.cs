namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Resolves a credential entry on its own, for no other entry.
    /// </summary>
    public static class CredentialResolverExtensions
    {
        #region Methods
        public static bool Execute(this CredentialResolver resolver, Connection credential)
        {
            return resolver.Execute(credential, null, CredentialRepositoryDestination.Session);
        }
        #endregion
    }
}

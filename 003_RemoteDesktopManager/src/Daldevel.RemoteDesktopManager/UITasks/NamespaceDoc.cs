namespace Daldevel.RemoteDesktopManager.UITasks
{
    /// <summary>
    /// The UI tasks namespace: the credential resolvers (CredentialResolver, CredentialSecretServerResolver ...) import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

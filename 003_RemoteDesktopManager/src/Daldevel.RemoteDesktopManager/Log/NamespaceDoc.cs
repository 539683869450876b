namespace Daldevel.RemoteDesktopManager.Log
{
    /// <summary>
    /// The log namespace: the credential resolvers (CredentialResolver, CredentialTeamPassResolver ...) import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

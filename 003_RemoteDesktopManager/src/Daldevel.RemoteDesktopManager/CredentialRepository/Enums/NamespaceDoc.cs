namespace Daldevel.RemoteDesktopManager.CredentialRepository.Enums
{
    /// <summary>
    /// The credential repository enums namespace: CredentialResolver and the PMPro, Sticky Password, private key and personal credential resolvers import it and use none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

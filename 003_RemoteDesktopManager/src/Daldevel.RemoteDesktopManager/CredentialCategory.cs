namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A category of the credential entry types offered when an entry is added.
    /// </summary>
    public enum CredentialCategory
    {
        Default,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the credentials of a password manager are given: typed in, or taken from a linked credential entry.
    /// </summary>
    public enum CredentialMode
    {
        CUSTOM,
        LINKED
    }
}

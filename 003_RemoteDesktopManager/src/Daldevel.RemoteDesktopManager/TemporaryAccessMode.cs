namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether users may ask for temporary access to an entry.
    /// </summary>
    public enum TemporaryAccessMode
    {
        Inherit,
        Deny,
        Authorized,
        Secured
    }
}

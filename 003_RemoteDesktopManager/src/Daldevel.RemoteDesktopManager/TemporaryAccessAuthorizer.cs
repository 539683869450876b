namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Who approves the requests for temporary access to an entry.
    /// </summary>
    public enum TemporaryAccessAuthorizer
    {
        Inherit,
        None,
        Administrators,
        Custom
    }
}

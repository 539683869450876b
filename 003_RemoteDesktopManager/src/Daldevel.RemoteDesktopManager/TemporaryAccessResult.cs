namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether an entry that needs a temporary access may be used now: allowed, refused, or waiting for an approval.
    /// </summary>
    public enum TemporaryAccessResult
    {
        Allow,
        AlreadyApproved,
        Process,
        Refused,
        Allowed = Allow,
        Pending = Process,
        AccessError = Refused + 1,
        AccessNotNeeded,
        UserRedirected
    }
}

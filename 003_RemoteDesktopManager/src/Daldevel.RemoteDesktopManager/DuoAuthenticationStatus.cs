namespace Daldevel.RemoteDesktopManager
{
    public enum DuoAuthenticationStatus
    {
        Waiting,
        Allow,
        Deny,
        Success,
        Failure
    }
}

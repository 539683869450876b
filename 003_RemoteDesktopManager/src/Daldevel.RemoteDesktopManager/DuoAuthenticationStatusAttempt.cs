namespace Daldevel.RemoteDesktopManager
{
    public enum DuoAuthenticationStatusAttempt
    {
        NoConnectionAttempted,
        ConnectionAttempted
    }
}

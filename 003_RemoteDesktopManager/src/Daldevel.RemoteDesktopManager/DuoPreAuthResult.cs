namespace Daldevel.RemoteDesktopManager
{
    public enum DuoPreAuthResult
    {
        Auth,
        Allow,
        Deny,
        EnrollRequired
    }
}

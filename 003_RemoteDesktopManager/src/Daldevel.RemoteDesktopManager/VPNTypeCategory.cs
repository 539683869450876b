namespace Daldevel.RemoteDesktopManager
{
    public enum VPNTypeCategory
    {
        Application,
        MultiSessions,
    }
}

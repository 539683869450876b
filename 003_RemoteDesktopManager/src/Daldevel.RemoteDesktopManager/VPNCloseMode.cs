namespace Daldevel.RemoteDesktopManager
{
    public enum VPNCloseMode
    {
        Automatic,
        Manually,
        WhenAllSessionAreClose
    }
}

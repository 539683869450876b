namespace Daldevel.RemoteDesktopManager
{
    public enum VPNMode
    {
        None,
        LaunchApplication
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum DisplayMonitor
    {
        Default,
    }
}

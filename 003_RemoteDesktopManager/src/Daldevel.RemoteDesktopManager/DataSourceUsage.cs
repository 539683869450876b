namespace Daldevel.RemoteDesktopManager
{
    public enum DataSourceUsage
    {
        None,
        Sessions
    }
}

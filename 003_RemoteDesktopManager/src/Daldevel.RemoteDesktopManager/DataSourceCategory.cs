namespace Daldevel.RemoteDesktopManager
{
    public enum DataSourceCategory
    {
        None,
        Cloud
    }
}

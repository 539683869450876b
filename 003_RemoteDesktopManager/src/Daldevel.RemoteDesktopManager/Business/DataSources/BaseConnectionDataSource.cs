namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class BaseConnectionDataSource
    {
    }
}

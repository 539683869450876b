namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public interface IDatabaseConnectionDataSource
    {
    }
}

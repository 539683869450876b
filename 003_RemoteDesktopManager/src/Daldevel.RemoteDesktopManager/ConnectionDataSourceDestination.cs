namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionDataSourceDestination
    {
        Default,
        None,
        Private,
        PrivateSourceData,
        DataSource,
        DataSourceOnly,
        BaseConnectionDataSourcePrivateOnly,
        BaseConnectionDataSourceRootOnly,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum DataSourceType
    {
        SQLite,
        Database,
        MicrosoftSQLServer,
        MicrosoftSQLServerFile,
        RemoteDesktopManager,
        RemoteDesktopManagerOnline,
        FromMemoryFileDataSource,
        Offline,
        OfflineFile,
        Remote,
        RDMS,
        SOLROTIA,
        Hub,
    }
}

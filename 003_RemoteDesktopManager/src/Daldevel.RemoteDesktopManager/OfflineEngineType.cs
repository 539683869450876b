namespace Daldevel.RemoteDesktopManager
{
    public enum OfflineEngineType
    {
        None,
        OpenMCDF,
        OpenMCDFv2,
        Sqlite,
    }
}

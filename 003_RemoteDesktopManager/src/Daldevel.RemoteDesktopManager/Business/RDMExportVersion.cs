namespace Daldevel.RemoteDesktopManager.Business
{
    public enum RDMExportVersion
    {
        V2022_1,
        Current,
    }
}

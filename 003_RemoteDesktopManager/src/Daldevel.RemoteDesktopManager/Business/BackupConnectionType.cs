namespace Daldevel.RemoteDesktopManager.Business
{
    public enum BackupConnectionType
    {
        RDMOnline,
        Enterprise,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum BackupCleanUpOptions
    {
        NoEncryption,
        Encryption,
    }
}

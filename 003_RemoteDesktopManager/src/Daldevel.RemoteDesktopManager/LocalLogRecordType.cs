namespace Daldevel.RemoteDesktopManager
{
    public enum LocalLogRecordType
    {
        Internal,
        System,
        Both,
    }
}

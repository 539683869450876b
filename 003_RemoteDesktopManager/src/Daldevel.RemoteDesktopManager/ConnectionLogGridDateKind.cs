namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionLogGridDateKind
    {
        Unknown,
        Local,
        Universal,
        Timestamp
    }
}

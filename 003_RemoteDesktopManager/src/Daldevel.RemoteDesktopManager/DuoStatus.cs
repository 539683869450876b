namespace Daldevel.RemoteDesktopManager
{
    public enum DuoStatus
    {
        Error,
        OK,
        AllOk
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionLogCloseMode
    {
        None,
    }
}

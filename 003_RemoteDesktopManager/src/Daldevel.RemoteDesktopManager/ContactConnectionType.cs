namespace Daldevel.RemoteDesktopManager
{
    public enum ContactConnectionType
    {
        Default,
    }
}

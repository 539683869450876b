namespace Daldevel.RemoteDesktopManager
{
    public enum ConnectionOverrideMode
    {
        Default,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum PortForwardMode
    {
        Local,
        Remote,
        Dynamic,
    }
}

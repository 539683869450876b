namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetTerminalProxyType
    {
        None,
    }
}

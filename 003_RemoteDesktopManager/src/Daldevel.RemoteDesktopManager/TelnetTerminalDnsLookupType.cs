namespace Daldevel.RemoteDesktopManager
{
    public enum TelnetTerminalDnsLookupType
    {
        None,
        Local,
    }
}

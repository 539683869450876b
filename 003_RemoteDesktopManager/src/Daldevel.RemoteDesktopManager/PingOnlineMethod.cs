namespace Daldevel.RemoteDesktopManager
{
    public enum PingOnlineMethod
    {
        Default,
        Icmp,
        TcpPing
    }
}

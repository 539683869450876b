namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalDisconnectAction
    {
        Default,
        Stay,
        Reconnect,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalAutoWrap
    {
        Default,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalCursorKeyMode
    {
        Normal,
    }
}

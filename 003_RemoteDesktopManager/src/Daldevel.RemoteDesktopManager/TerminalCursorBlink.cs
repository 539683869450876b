namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalCursorBlink
    {
        Default,
    }
}

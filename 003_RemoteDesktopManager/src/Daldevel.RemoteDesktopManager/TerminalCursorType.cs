namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalCursorType
    {
        Default,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalSize
    {
        Default,
        Manual,
    }
}

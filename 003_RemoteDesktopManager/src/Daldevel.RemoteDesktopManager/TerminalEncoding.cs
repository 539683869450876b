namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalEncoding
    {
        UTF8,
    }
}

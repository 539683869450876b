namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalLogMode
    {
        LogAndPrintOutput,
        Append,
        Overwrite,
        Device,
        Buffered,
        Unbuffered,
    }
}

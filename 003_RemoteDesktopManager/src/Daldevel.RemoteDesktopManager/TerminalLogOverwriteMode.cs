namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalLogOverwriteMode
    {
        Default,
        UseOption,
        Ask,
        Append,
        Overwrite,
    }
}

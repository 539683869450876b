namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalLogPathType
    {
        CustomLogPath,
        CustomFileName,
        AutomaticName,
        CustomPath,
        CustomFilename,
    }
}

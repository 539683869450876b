namespace Daldevel.RemoteDesktopManager
{
    public enum OverrideMode
    {
        All,
        Override,
        CopyPaste,
        TokenEnvironmentVariable,
    }
}

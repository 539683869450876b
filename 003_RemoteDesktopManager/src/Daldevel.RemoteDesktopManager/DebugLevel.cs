namespace Daldevel.RemoteDesktopManager
{
    public enum DebugLevel
    {
        Minimal,
        Low,
        Debug,
        Diagnostic,
        Error,
        Function,
        OfflineSecurity,
    }
}

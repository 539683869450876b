namespace Daldevel.RemoteDesktopManager
{
    public enum SynchronizeDocumentToOfflineMode
    {
        Default,
        Inherited,
        Never,
        Forced,
        ForceOnMaxSize,
    }
}

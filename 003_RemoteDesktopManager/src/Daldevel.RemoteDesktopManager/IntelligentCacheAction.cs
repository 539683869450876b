namespace Daldevel.RemoteDesktopManager
{
    public enum IntelligentCacheAction
    {
        None,
        Add,
        Ignore,
    }
}

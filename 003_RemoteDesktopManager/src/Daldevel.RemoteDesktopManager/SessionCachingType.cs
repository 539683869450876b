namespace Daldevel.RemoteDesktopManager
{
    public enum SessionCachingType
    {
        AlwaysKeepLatest,
        NeverCache,
        Required
    }
}

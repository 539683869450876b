namespace Daldevel.RemoteDesktopManager
{
    public enum DuplicateEntrySuffixMethod
    {
        UseSuffix
    }
}

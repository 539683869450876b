namespace Daldevel.RemoteDesktopManager
{
    public enum ITGlueRegion
    {
        Default,
    }
}

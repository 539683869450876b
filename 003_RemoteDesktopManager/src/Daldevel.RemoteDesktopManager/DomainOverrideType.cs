namespace Daldevel.RemoteDesktopManager
{
    public enum DomainOverrideType
    {
        Default,
        Override
    }
}

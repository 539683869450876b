namespace Daldevel.RemoteDesktopManager
{
    public enum RoleType
    {
        Custom,
        TeamPass
    }
}

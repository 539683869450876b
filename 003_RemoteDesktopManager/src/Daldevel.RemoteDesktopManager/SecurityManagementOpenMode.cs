namespace Daldevel.RemoteDesktopManager
{
    public enum SecurityManagementOpenMode
    {
        None,
        Users,
        Roles,
        Role,
        Groups,
        UserGroups,
        SecurityGroups,
        Repositories,
        Vaults,
        License,
        Licenses
    }
}

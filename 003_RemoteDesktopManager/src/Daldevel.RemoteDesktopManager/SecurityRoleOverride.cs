namespace Daldevel.RemoteDesktopManager
{
    public enum SecurityRoleOverride
    {
        Inherit,
        Allow,
        Deny,
        Custom,
        Override,
        Everyone,
        Role,
        Inherited,
        ForceAllow,
        ForceDeny
    }
}

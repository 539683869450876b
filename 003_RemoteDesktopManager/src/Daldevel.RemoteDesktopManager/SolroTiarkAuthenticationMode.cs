namespace Daldevel.RemoteDesktopManager
{
    public enum SolroTiarkAuthenticationMode
    {
        CyberArk,
        LDAP,
        RADIUS,
        Windows
    }
}

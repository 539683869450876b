namespace Daldevel.RemoteDesktopManager
{
    public enum SolroTiarkDomainField
    {
        Address,
        CustomizeProperty
    }
}

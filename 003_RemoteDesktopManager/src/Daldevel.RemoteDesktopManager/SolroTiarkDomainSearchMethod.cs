namespace Daldevel.RemoteDesktopManager
{
    public enum SolroTiarkDomainSearchMethod
    {
        Default,
        SelectField
    }
}

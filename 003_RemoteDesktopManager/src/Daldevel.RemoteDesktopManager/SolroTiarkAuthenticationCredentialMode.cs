namespace Daldevel.RemoteDesktopManager
{
    public enum SolroTiarkAuthenticationCredentialMode
    {
        Provided,
        UseAnotherConnection,
    }
}

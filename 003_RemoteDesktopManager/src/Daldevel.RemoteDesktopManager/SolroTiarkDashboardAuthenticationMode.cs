namespace Daldevel.RemoteDesktopManager
{
    public enum SolroTiarkDashboardAuthenticationMode
    {
        Automatic,
        InteractiveUsernamePassword,
        InteractiveSSO,
        MyAccountSettings,
        UseAAM,
        UseAAMUserVault
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum AzureInteractiveMode
    {
        Native,
        WindowsCurrentUserLogin,
        WindowsIntegratedAuthentication
    }
}

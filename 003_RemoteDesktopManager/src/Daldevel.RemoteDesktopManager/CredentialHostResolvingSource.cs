namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialHostResolvingSource
    {
        OnPMPro,
        MyAccountSetting,
    }
}

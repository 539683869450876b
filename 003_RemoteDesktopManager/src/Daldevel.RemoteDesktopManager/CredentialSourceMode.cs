namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialSourceMode
    {
        Default,
        Inherit,
        NoOTP,
        DataSource,
        PrivateVault,
        PrivateVaultSearch,
        Internet,
        Prompt,
    }
}

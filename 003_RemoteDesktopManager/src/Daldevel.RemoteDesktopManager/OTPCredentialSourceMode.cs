namespace Daldevel.RemoteDesktopManager
{
    public enum OTPCredentialSourceMode
    {
        None,
        LocalEntryText,
        LocalVault,
        PrivateVault,
    }
}

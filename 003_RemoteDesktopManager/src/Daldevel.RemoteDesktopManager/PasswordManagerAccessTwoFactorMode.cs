namespace Daldevel.RemoteDesktopManager
{
    public enum PasswordManagerAccessTwoFactorMode
    {
        Duo,
        Email,
        GoogleAuthenticator,
        MicrosoftAuthenticator,
        YubiKey,
    }
}

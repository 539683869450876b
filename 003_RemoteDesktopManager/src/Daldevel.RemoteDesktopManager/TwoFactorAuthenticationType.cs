namespace Daldevel.RemoteDesktopManager
{
    public enum TwoFactorAuthenticationType
    {
        None,
        Duo,
        DuoWeb,
        EMail,
        Email,
        Google,
        GoogleAuthenticator,
        SMS,
        Thales,
        Yubikey,
    }
}

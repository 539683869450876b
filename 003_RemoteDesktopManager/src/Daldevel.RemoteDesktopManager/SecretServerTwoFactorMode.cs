namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerTwoFactorMode
    {
        None,
        OTP,
        EmailCode,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum ServerLoginResult
    {
        Success2FADuoRequired,
        Succeed,
        Failed,
        Cancel,
        TwoFactorRequired,
        TwoFactorDenied,
        TwoFactorTimedOut
    }
}

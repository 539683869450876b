namespace Daldevel.RemoteDesktopManager.Business.PasswordManagers.SecretServer
{
    public enum SecretServerResult
    {
        OK,
        Success,
        AccessDenied,
        LoginFailed,
        InvalidUrl,
        UnknownError,
        VerificationFailed,
        VerificationNeeded,
        TwoFactorCodeRequired,
        SecretServerSecurityCodeValidationFailed
    }
}

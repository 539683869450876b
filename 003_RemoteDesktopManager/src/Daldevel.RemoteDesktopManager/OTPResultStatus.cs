namespace Daldevel.RemoteDesktopManager
{
    public enum OTPResultStatus
    {
        Success,
        KeyNotSet,
        OTPNotResolved,
        OTPNotFound,
        OTPParsingError,
        OTPPromptCanceled,
        MissingSecurityRoleRight,
        Timeout
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialResolveMode
    {
        None,
        Resolving,
        Disabled,
        Enabled,
        Mandatory,
        DialogBox,
        Command,
        OTP,
        Cancel,
        DisplayResultOnFailure,
        TerminateSessionOnFailure,
    }
}

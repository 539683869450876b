namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PasswordPwnedResult
    {
        NotPwned,
        Pwned,
        CouldNotCheckLocal,
        CouldNotCheckRemote,
        Error,
        Exception,
        Yes,
        HttpFailure
    }
}

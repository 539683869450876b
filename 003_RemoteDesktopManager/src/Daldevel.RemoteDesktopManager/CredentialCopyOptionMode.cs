namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialCopyOptionMode
    {
        Default,
        ForceUserName,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum AuthentificationLevel
    {
        NoAuth,
        HaltOnFailure,
        PromptDialog,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialInheritedMode
    {
        Manual,
        Hoisting
    }
}

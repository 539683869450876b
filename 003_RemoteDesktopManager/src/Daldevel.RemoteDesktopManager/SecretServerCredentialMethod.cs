namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerCredentialMethod
    {
        Template,
        Search,
        Browse,
        Secret,
        UserInput,
    }
}

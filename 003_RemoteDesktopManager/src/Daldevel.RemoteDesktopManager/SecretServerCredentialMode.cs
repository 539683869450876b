namespace Daldevel.RemoteDesktopManager
{
    public enum SecretServerCredentialMode
    {
        Password,
        PrivateKey,
    }
}

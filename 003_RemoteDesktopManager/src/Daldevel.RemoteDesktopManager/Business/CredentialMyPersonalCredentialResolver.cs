namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialMyPersonalCredentialResolver
    {
    }
}

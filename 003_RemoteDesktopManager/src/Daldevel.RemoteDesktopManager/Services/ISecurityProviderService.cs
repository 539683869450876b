namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ISecurityProviderService
    {
        void EncryptPassphraseFiles(bool force);
    }
}

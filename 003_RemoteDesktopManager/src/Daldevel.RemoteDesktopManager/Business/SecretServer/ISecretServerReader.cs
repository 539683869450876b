namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    public interface ISecretServerReader
    {
        SecretServerConfiguration Configuration { get; set; }

        void Authenticate(bool refreshToken = false);

        FolderSummary[] GetFolders();

        SecretSummary[] GetSecrets(SecretRequestParameters parameters = null);
    }
}

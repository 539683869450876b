namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    public enum SecretServerAPIContext
    {
        Attachment,
        Authenticate,
        Folders,
        GetAttachment,
        GetFolders,
        GetNextPageFolders,
        GetNextPageSecrets,
        GetSecret,
        GetSecrets,
        NextPageFolders,
        NextPageSecretSummary,
        Secret,
        SecretSummary,
    }
}

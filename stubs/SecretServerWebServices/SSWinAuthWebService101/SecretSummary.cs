// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): a secret found by a search.
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class SecretSummary
    {
        public int FolderId { get; set; }

        public int SecretId { get; set; }

        public string SecretName { get; set; }

        public int SecretTypeId { get; set; }

        public string SecretTypeName { get; set; }
    }
}

// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): a secret found by a search.
namespace Daldevel.RemoteDesktopManager.SSWebService101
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

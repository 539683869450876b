// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): the secrets found, or the errors.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class SearchSecretsResult
    {
        public string[] Errors { get; set; }

        public SecretSummary[] SecretSummaries { get; set; }
    }
}

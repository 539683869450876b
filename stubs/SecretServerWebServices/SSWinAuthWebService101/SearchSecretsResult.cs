// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): the secrets found, or the errors.
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class SearchSecretsResult
    {
        public string[] Errors { get; set; }

        public SecretSummary[] SecretSummaries { get; set; }
    }
}

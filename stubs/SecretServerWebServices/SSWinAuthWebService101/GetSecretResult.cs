// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): a secret that was read, or the errors.
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class GetSecretResult
    {
        public string[] Errors { get; set; }

        public Secret Secret { get; set; }
    }
}

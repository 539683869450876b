// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): a secret that was read, or the errors.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class GetSecretResult
    {
        public string[] Errors { get; set; }

        public Secret Secret { get; set; }

        public SecretError SecretError { get; set; }
    }
}

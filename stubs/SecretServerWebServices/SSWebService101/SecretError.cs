// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): why a secret can't be read (a comment is required, it is checked out ...).
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class SecretError
    {
        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }
}

// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): the answer to a secret's demand (a comment, ...).
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class CodeResponse
    {
        public string Comment { get; set; }

        public string ErrorCode { get; set; }
    }
}

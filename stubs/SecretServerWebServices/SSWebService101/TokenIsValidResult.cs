// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): whether a token is still valid: no errors if it is.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class TokenIsValidResult
    {
        public string[] Errors { get; set; }
    }
}

// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): the result of a sign-in: the token, or the errors.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class AuthenticateResult
    {
        public string[] Errors { get; set; }

        public string Token { get; set; }
    }
}

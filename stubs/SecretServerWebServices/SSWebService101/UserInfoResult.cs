// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): the user that a token signs in.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class UserInfoResult
    {
        public int UserId { get; set; }
    }
}

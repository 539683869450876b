// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): the result of a check-in.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class CheckInResult
    {
        public string[] Errors { get; set; }
    }
}

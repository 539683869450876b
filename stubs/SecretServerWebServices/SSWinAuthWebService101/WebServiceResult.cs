// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): the errors of a call, none if it succeeded.
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class WebServiceResult
    {
        public string[] Errors { get; set; }
    }
}

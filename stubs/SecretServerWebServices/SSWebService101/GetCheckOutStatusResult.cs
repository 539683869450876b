// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): whether a secret is checked out, by whom and for how long.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class GetCheckOutStatusResult
    {
        public int CheckOutMinutesRemaining { get; set; }

        public string CheckOutUserDisplayName { get; set; }

        public int CheckOutUserId { get; set; }

        public bool IsCheckedOut { get; set; }
    }
}

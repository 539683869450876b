// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): a secret and its fields.
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class Secret
    {
        public SecretItem[] Items { get; set; }
    }
}

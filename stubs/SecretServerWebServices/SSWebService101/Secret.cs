// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): a secret and its fields.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class Secret
    {
        public SecretItem[] Items { get; set; }
    }
}

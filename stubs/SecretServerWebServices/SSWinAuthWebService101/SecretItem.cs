// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): a field of a secret.
namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class SecretItem
    {
        public string FieldName { get; set; }

        public bool IsPassword { get; set; }

        public string Value { get; set; }
    }
}

// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): a field of a secret.
namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class SecretItem
    {
        public string FieldName { get; set; }

        public int? Id { get; set; }

        public bool IsFile { get; set; }

        public bool IsPassword { get; set; }

        public string Value { get; set; }
    }
}

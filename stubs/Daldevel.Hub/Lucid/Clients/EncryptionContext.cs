// Stand-in for the maker's Daldevel.Hub Lucid client library: the encryption context of a Daldevel account, its private key encrypted with the device key.
namespace Daldevel.Hub.Lucid.Clients
{
    public class EncryptionContext
    {
        public string DeviceEncryptedPrivateKey { get; set; }

        public string PublicKey { get; set; }
    }
}

// Stand-in for the maker's Daldevel.Cryptography library: an asymmetric key pair.
namespace Daldevel.Cryptography
{
    public class KeyPair
    {
        public byte[] PrivateKey { get; set; }

        public byte[] PublicKey { get; set; }
    }
}

// Stand-in for the maker's Daldevel.Cryptography library: a failed encryption or decryption.
using System;

namespace Daldevel.Cryptography
{
    public class DaldevelCryptoException : Exception
    {
        public DaldevelCryptoException(string message) : base(message)
        {
        }

        public DaldevelCryptoException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

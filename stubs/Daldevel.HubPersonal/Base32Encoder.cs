// Stand-in for the Base32 codec of the maker's Daldevel.HubPersonal library, which can't be had here: RFC 4648 Base32 decoding.
using System;
using System.Collections.Generic;

namespace Daldevel.HubPersonal.Clients.Watchtower.Base32
{
    public static class Base32Encoder
    {
        #region Constants
        private const string ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        #endregion

        #region Methods
        public static byte[] Decode(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            var bytes = new List<byte>(value.Length * 5 / 8);
            int buffer = 0;
            int bitCount = 0;
            foreach (char c in value.TrimEnd('=').ToUpperInvariant())
            {
                int index = ALPHABET.IndexOf(c);
                if (index < 0)
                {
                    throw new FormatException("Invalid Base32 character: " + c);
                }

                buffer = (buffer << 5) | index;
                bitCount += 5;
                if (bitCount >= 8)
                {
                    bitCount -= 8;
                    bytes.Add((byte)(buffer >> bitCount));
                    buffer &= (1 << bitCount) - 1;
                }
            }

            return bytes.ToArray();
        }
        #endregion
    }
}

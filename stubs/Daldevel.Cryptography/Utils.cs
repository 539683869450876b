// Stand-in for the maker's Daldevel.Cryptography library: Base64, Base64Url and UTF-8 conversions, and the ciphertext header check.
using System;
using System.Text;

namespace Daldevel.Cryptography
{
    public static class Utils
    {
        internal static readonly byte[] Header = { 0x0D, 0x0C };

        public static byte[] DecodeFromBase64(this string value)
        {
            return value == null ? null : Convert.FromBase64String(value);
        }

        public static byte[] DecodeFromBase64Url(this string value)
        {
            if (value == null)
            {
                return null;
            }

            var base64 = value.Replace('-', '+').Replace('_', '/');
            switch (base64.Length % 4)
            {
                case 2:
                    base64 += "==";
                    break;
                case 3:
                    base64 += "=";
                    break;
            }

            return Convert.FromBase64String(base64);
        }

        public static string EncodeToBase64String(this byte[] value)
        {
            return value == null ? null : Convert.ToBase64String(value);
        }

        public static string EncodeToBase64UrlString(this byte[] value)
        {
            return value == null ? null : Convert.ToBase64String(value).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static byte[] Base64StringToByteArray(this string value)
        {
            return DecodeFromBase64(value);
        }

        public static byte[] StringToUtf8ByteArray(this string value)
        {
            return value == null ? null : Encoding.UTF8.GetBytes(value);
        }

        public static string ByteArrayToUtf8String(this byte[] value)
        {
            return value == null ? null : Encoding.UTF8.GetString(value);
        }

        public static bool ValidateHeaderFromBase64(this string value, DataType dataType)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            try
            {
                return ValidateHeader(Convert.FromBase64String(value), dataType);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static bool ValidateHeader(byte[] data, DataType dataType)
        {
            return data != null && data.Length > Header.Length && data[0] == Header[0] && data[1] == Header[1] && data[Header.Length] == (byte)dataType;
        }
    }
}

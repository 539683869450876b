using System;
using System.Linq;
using OtpNet;
using QRCoder;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Time-based one-time passwords of an authenticator application (RFC 6238): the secret, as the raw key kept in hexadecimal
    /// and as the Base32 text and QR code given to the application, and the check of a code.
    /// </summary>
    public static class GoogleAuthenticatorManager
    {
        #region Constants
        private const int SECRET_LENGTH = 20;
        #endregion

        #region Methods
        public static string GenerateSecret()
        {
            return ToHex(KeyGeneration.GenerateRandomKey(SECRET_LENGTH));
        }

        public static string GetBase32Secret(string rawKey)
        {
            return Base32Encoding.ToString(FromHex(rawKey));
        }

        public static byte[] GetQRCodeImage(string issuer, string accountName, string rawKey)
        {
            string label = Uri.EscapeDataString(issuer) + ":" + Uri.EscapeDataString(accountName ?? string.Empty);
            string uri = "otpauth://totp/" + label + "?secret=" + GetBase32Secret(rawKey) + "&issuer=" + Uri.EscapeDataString(issuer);

            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(uri, QRCodeGenerator.ECCLevel.Q))
            {
                return new PngByteQRCode(data).GetGraphic(5);
            }
        }

        public static bool IsValid(string rawKey, string code, int window)
        {
            if (string.IsNullOrEmpty(rawKey) || string.IsNullOrEmpty(code))
            {
                return false;
            }

            Totp totp = new Totp(FromHex(rawKey));
            return totp.VerifyTotp(code.Trim().Replace(" ", string.Empty), out long _, new VerificationWindow(window, window));
        }

        private static byte[] FromHex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private static string ToHex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }
        #endregion
    }
}

using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Checks whether a password is among the known leaked ones, by the range API of Have I Been Pwned:
    /// only the first five characters of the password's SHA-1 leave the machine.
    /// </summary>
    public static class PwnedManager
    {
        #region Constants
        private const string RANGE_URL = "https://api.pwnedpasswords.com/range/";
        private const int PREFIX_LENGTH = 5;
        private const int TIMEOUT = 10000;
        #endregion

        #region Methods
        public static PasswordPwnedResult IsPasswordPwned(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return PasswordPwnedResult.NotPwned;
            }

            string hash = GetSha1(password);
            string prefix = hash.Substring(0, PREFIX_LENGTH);
            string suffix = hash.Substring(PREFIX_LENGTH);
            string body;

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(RANGE_URL + prefix);
                request.Timeout = TIMEOUT;
                request.ReadWriteTimeout = TIMEOUT;

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    body = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return PasswordPwnedResult.CouldNotCheckRemote;
            }

            foreach (string line in body.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = line.IndexOf(':');
                string lineSuffix = separator < 0 ? line : line.Substring(0, separator);

                if (string.Equals(lineSuffix.Trim(), suffix, StringComparison.OrdinalIgnoreCase))
                {
                    return PasswordPwnedResult.Pwned;
                }
            }

            return PasswordPwnedResult.NotPwned;
        }

        private static string GetSha1(string value)
        {
            using (var sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(value));
                var builder = new StringBuilder(hash.Length * 2);

                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("X2"));
                }

                return builder.ToString();
            }
        }
        #endregion
    }
}

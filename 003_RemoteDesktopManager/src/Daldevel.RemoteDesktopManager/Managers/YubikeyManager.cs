using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// YubiKey one-time passwords: a key's output is 32 to 48 modhex characters, the key's public id followed by the 32-character encrypted part.
    /// </summary>
    public static class YubikeyManager
    {
        #region Constants
        private const string MODHEX_ALPHABET = "cbdefghijklnrtuv";
        #endregion

        #region Methods
        public static bool ValidateKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            string otp = key.Trim().ToLowerInvariant();
            return otp.Length >= 32 && otp.Length <= 48 && otp.All(c => MODHEX_ALPHABET.IndexOf(c) >= 0);
        }
        #endregion
    }
}

using System;
using System.Linq;
using PasswordManagerAccess.Kaspersky;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Keeps the Kaspersky Password Manager vault that was opened last, to read its credentials without signing in again.
    /// </summary>
    public static class KasperskyManager
    {
        #region Fields
        private static string openedEmail;

        private static Vault vault;
        #endregion

        #region Properties
        public static Account[] Accounts => vault?.Accounts ?? new Account[0];
        #endregion

        #region Methods
        public static Credentials GetCredential(string accountID, string credentialID)
        {
            var account = Accounts.FirstOrDefault(a => a.Id == accountID);
            return account?.Credentials.FirstOrDefault(c => c.Id == credentialID);
        }

        /// <summary>
        /// Opens the vault of <paramref name="email"/>, unless it is the one already open.
        /// </summary>
        public static bool Initialize(string email, string password, string masterPassword)
        {
            if (vault != null && string.Equals(openedEmail, email, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            try
            {
                vault = Vault.Open(email, password, masterPassword);
                openedEmail = email;
                return true;
            }
            catch (Exception ex)
            {
                vault = null;
                openedEmail = null;
                LogManager.LogSilentError(ex);
                return false;
            }
        }
        #endregion
    }
}

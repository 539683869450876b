using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using PasswordManagerAccess.ZohoVault;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Keeps the Zoho Vault that was opened last, to read its accounts without signing in again.
    /// </summary>
    public static class ZohoVaultService
    {
        #region Fields
        private static string openedUsername;

        private static Vault vault;
        #endregion

        #region Methods
        public static Account GetAccount(string accountID)
        {
            return vault?.Accounts.FirstOrDefault(a => a.Id == accountID);
        }

        public static Account[] GetAccounts()
        {
            return vault?.Accounts ?? new Account[0];
        }

        /// <summary>
        /// Opens the vault of <paramref name="username"/>, unless it is the one already open.
        /// </summary>
        public static bool InitializeVault(string username, string password, string passphrase)
        {
            if (vault != null && string.Equals(openedUsername, username, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            try
            {
                vault = Vault.Open(username, password, passphrase);
                openedUsername = username;
                return true;
            }
            catch (Exception ex)
            {
                vault = null;
                openedUsername = null;
                LogManager.LogSilentError(ex);
                UIService.ShowErrorMessage(ex.Message);
                return false;
            }
        }
        #endregion
    }
}

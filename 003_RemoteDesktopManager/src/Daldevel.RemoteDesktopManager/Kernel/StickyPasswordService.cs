using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using PasswordManagerAccess.StickyPassword;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Keeps the Sticky Password vault that was opened last, to read its accounts without signing in again.
    /// </summary>
    public static class StickyPasswordService
    {
        #region Fields
        private static string openedUsername;

        private static Vault vault;
        #endregion

        #region Methods
        public static Account GetAccount(long accountID)
        {
            return vault?.Accounts.FirstOrDefault(a => a.Id == accountID);
        }

        public static IEnumerable<Account> GetAccounts()
        {
            return vault?.Accounts ?? new Account[0];
        }

        /// <summary>
        /// Opens the vault of <paramref name="username"/>, unless it is the one already open.
        /// </summary>
        public static bool Initialize(string username, string password)
        {
            if (vault != null && string.Equals(openedUsername, username, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            try
            {
                vault = Vault.Open(username, password);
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

using System;
using Daldevel.RemoteDesktopManager.Kernel;
using PasswordManagerAccess.Bitwarden;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads the Bitwarden vault of the account kept in the user settings of the data source.
    /// </summary>
    public static class BitwardenManager
    {
        #region Methods
        /// <summary>
        /// Signs in to the vault and returns its accounts; none when no account is set or the sign-in fails.
        /// </summary>
        public static Account[] GetAccounts()
        {
            var settings = DataSourceService.UserSettings;
            if (string.IsNullOrWhiteSpace(settings?.BitwardenUsername))
            {
                return new Account[0];
            }

            try
            {
                return Vault.Open(settings.BitwardenUsername, settings.BitwardenPassword, settings.BitwardenCustomUrl).Accounts;
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                UIService.ShowErrorMessage(ex.Message);
                return new Account[0];
            }
        }
        #endregion
    }
}

using System.Linq;
using PasswordManagerAccess.Dashlane;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Finds the accounts of an opened Dashlane vault.
    /// </summary>
    public static class DashlaneHelper
    {
        #region Methods
        public static Account GetAccount(Vault vault, string accountID)
        {
            return vault?.Accounts.FirstOrDefault(a => a.Id == accountID);
        }
        #endregion
    }
}

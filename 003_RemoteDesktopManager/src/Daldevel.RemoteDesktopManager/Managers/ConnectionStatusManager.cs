using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Whether entries have expired or expire soon, as their expiration dates say.
    /// </summary>
    public static class ConnectionStatusManager
    {
        #region Constants
        private const int DefaultExpiringDays = 30;
        #endregion

        #region Methods
        /// <summary>
        /// The days left before the entry expires; negative once it has; 0 when it has no expiration date.
        /// </summary>
        public static int GetExpirationDays(Connection connection)
        {
            DateTime? expiration = connection?.MetaInformation?.Expiration;
            return expiration.HasValue ? (int)Math.Ceiling((expiration.Value - DateTime.Now).TotalDays) : 0;
        }

        public static bool IsExpiredAny(Connection connection)
        {
            DateTime? expiration = connection?.MetaInformation?.Expiration;
            return expiration.HasValue && expiration.Value <= DateTime.Now;
        }

        public static bool IsExpiringAny(Connection connection)
        {
            DateTime? expiration = connection?.MetaInformation?.Expiration;
            return expiration.HasValue && expiration.Value > DateTime.Now && expiration.Value <= DateTime.Now.AddDays(ExpiringDays);
        }

        private static int ExpiringDays => OptionService.Options?.NotificationExpiringDays ?? DefaultExpiringDays;
        #endregion
    }
}

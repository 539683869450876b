using System;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business.Licenses
{
    /// <summary>
    /// The licence that a registered serial carries, with the date when it ends.
    /// </summary>
    public class LicoriceLicense
    {
        #region Constants
        private const int ExpiringSoonDays = 30;
        #endregion

        #region Constructors
        private LicoriceLicense(string serial)
        {
            this.Serial = serial;
        }
        #endregion

        #region Properties
        public DateTime? ExpirationDate { get; private set; }

        public string Serial { get; }
        #endregion

        #region Methods
        /// <summary>
        /// The licence of the serial, when the serial passes the registration check; none otherwise.
        /// </summary>
        public static LicoriceLicense Create(string serial)
        {
            if (string.IsNullOrWhiteSpace(serial) || RegistrationService.CheckRegistration(false) != RegistrationError.None || serial != RegistrationService.Serial)
            {
                return null;
            }

            return new LicoriceLicense(serial);
        }

        public bool IsExpired()
        {
            return this.ExpirationDate.HasValue && this.ExpirationDate.Value < DateTime.Now;
        }

        public bool IsExpiringSoon()
        {
            return !this.IsExpired() && this.ExpirationDate.HasValue && this.ExpirationDate.Value <= DateTime.Now.AddDays(ExpiringSoonDays);
        }
        #endregion
    }
}

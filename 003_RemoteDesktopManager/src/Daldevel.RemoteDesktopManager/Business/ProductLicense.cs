using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ProductLicense
    {
        #region Constants
        private const int ExpiringSoonDays = 30;
        #endregion

        #region Properties
        public DateTime? ExpirationDate { get; set; }

        public bool ExpiringSoon => !this.IsExpired && this.ExpirationDate.HasValue && this.ExpirationDate.Value <= DateTime.Now.AddDays(ExpiringSoonDays);

        public bool IsExpired => this.ExpirationDate.HasValue && this.ExpirationDate.Value < DateTime.Now;
        #endregion

        #region Enums
        public enum ProductTypes
        {
            Gateway,
            Proxy,
            Populate,
            SecretServer,
            Password,
            RDMPro,
            SolroTiark,
            RpamReconnect,
            Credentials,
            RemoteDesktopManager
        }

        public enum ProductNames
        {
            CheckOut,
            SolroTiark,
            RpamReconnect,
            SolroTiarkAimCredentialResolver,
            RemoteDesktopManagerLinux
        }
        #endregion

        public bool IsAutoAssigned { get; set; }

        public bool IsSubscription { get; set; }

        /// <summary>
        /// Whether the data source found the licence valid; a licence is not valid until then.
        /// </summary>
        public bool IsValid { get; set; }

        public string Serial { get; set; }
    }
}

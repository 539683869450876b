namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// What an offline cache held before its changes were synchronized, to put it back if the synchronization is cancelled.
    /// </summary>
    public class OfflineRollback
    {
        #region Constructors
        public OfflineRollback(BaseOfflineEngine offlineEngine)
        {
            this.OfflineEngine = offlineEngine;

            if (offlineEngine == null)
            {
                return;
            }

            this.Engine = offlineEngine.Engine;
            this.Version = offlineEngine.Version;
            this.PrivateConnections = offlineEngine.PrivateConnections;
            this.PrivateVaultCacheID = offlineEngine.PrivateConnectionCacheID;
            this.PrivateVaultCacheIDOriginal = offlineEngine.PrivateConnectionCacheIDOriginal;
            this.UserOverrides = offlineEngine.UserOverrides;
            this.UserOverridesHash = offlineEngine.UserOverridesHash;
            this.UserOverridesHashOriginal = offlineEngine.UserOverridesHashOriginal;
        }
        #endregion

        #region Properties
        public ConnectionEngine Engine { get; }

        public BaseOfflineEngine OfflineEngine { get; }

        public string PrivateConnections { get; }

        public string PrivateVaultCacheID { get; }

        public string PrivateVaultCacheIDOriginal { get; }

        public string UserOverrides { get; }

        public string UserOverridesHash { get; }

        public string UserOverridesHashOriginal { get; }

        public byte[] Version { get; }
        #endregion
    }
}

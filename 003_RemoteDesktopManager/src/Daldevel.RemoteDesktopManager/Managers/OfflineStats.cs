namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Counts of the documents kept in an offline cache.
    /// </summary>
    public class OfflineStats
    {
        #region Properties
        public int DocumentCount { get; set; }

        public int DocumentOfflineCount { get; set; }

        public int DocumentOfflineForceCount { get; set; }

        public long DocumentOfflineTotalBytes { get; set; }
        #endregion

        #region Methods
        public void ResetDocuments()
        {
            this.DocumentCount = 0;
            this.DocumentOfflineCount = 0;
            this.DocumentOfflineForceCount = 0;
            this.DocumentOfflineTotalBytes = 0;
        }
        #endregion
    }
}

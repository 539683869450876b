namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// An entry changed while the data source was offline, with its live copy, to be accepted or rejected when going online.
    /// </summary>
    public class OfflineChange
    {
        #region Properties
        public bool? Accept { get; set; }

        public ConnectionEngine Engine { get; set; }

        public Business.Connection Live { get; set; }

        public Business.Connection Offline { get; set; }

        public BaseOfflineEngine OfflineEngine { get; set; }

        public string RepositoryID { get; set; }

        public string RepositoryName { get; set; }
        #endregion
    }
}

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The log line written when the VPN of an entry is opened.
    /// </summary>
    public class LogVPNOpenedInfo : LogConnectionInfo
    {
        #region Constructors
        public LogVPNOpenedInfo(Connection connection, string dataSourceID, string repositoryID)
            : base(connection, dataSourceID, repositoryID, null)
        {
        }
        #endregion
    }
}

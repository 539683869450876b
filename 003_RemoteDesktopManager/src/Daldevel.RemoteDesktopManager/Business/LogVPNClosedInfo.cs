namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The log line written when the VPN of an entry is closed.
    /// </summary>
    public class LogVPNClosedInfo : LogConnectionInfo
    {
        #region Constructors
        public LogVPNClosedInfo(Connection connection, string dataSourceID, string repositoryID)
            : base(connection, dataSourceID, repositoryID, null)
        {
        }
        #endregion
    }
}

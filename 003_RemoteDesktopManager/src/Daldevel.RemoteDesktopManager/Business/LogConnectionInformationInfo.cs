namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A log line that tells something done with an entry.
    /// </summary>
    public class LogConnectionInformationInfo : LogConnectionInfo
    {
        #region Constructors
        public LogConnectionInformationInfo(Connection connection, string dataSourceID, string repositoryID, string message)
            : base(connection, dataSourceID, repositoryID, message)
        {
        }
        #endregion
    }
}

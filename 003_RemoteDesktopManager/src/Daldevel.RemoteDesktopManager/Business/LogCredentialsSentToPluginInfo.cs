namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The log line written when the credentials of an entry are handed to an add-on.
    /// </summary>
    public class LogCredentialsSentToPluginInfo : LogConnectionInfo
    {
        #region Constructors
        public LogCredentialsSentToPluginInfo(Connection connection, string dataSourceID, string repositoryID, string message)
            : base(connection, dataSourceID, repositoryID, message)
        {
        }
        #endregion
    }
}

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The log line written when a macro, script or tool is run on an entry.
    /// </summary>
    public class LogMacroScriptToolExecutionInfo : LogConnectionInfo
    {
        #region Constructors
        public LogMacroScriptToolExecutionInfo(Connection connection, string dataSourceID, string repositoryID, string message, string comment)
            : base(connection, dataSourceID, repositoryID, message)
        {
            this.Comment = comment;
        }
        #endregion
    }
}

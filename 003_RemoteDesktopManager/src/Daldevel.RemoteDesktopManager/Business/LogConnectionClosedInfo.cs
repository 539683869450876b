using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The log line written when an opened entry is closed.
    /// </summary>
    public class LogConnectionClosedInfo : LogConnectionInfo
    {
        #region Constructors
        public LogConnectionClosedInfo(string resultID, string dataSourceID, string repositoryID, Connection connection, string closePrompt, bool handleException, int? activeTime)
            : base(connection, dataSourceID, repositoryID, null)
        {
            this.ResultID = resultID;
            this.ClosePrompt = closePrompt;
            this.HandleException = handleException;
            this.ActiveTime = activeTime ?? 0;
            this.EndDateTime = DateTime.Now;
            this.EndDateTimeUtc = DateTime.UtcNow;
        }
        #endregion

        #region Properties
        public int ActiveTime { get; set; }

        public ConnectionLogCloseMode CloseMode { get; set; }

        public string ClosePrompt { get; set; }

        public string ResultID { get; set; }
        #endregion
    }
}

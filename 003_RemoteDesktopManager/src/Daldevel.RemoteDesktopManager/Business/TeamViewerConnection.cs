using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The TeamViewer settings of an entry.
    /// </summary>
    [Serializable]
    public class TeamViewerConnection
    {
        #region Properties
        public TeamViewerConnectionType ConnectionType { get; set; }

        public string ID { get; set; }

        public string Password { get; set; }

        public bool PromptForPassword { get; set; }

        public int WaitTime { get; set; }
        #endregion
    }
}

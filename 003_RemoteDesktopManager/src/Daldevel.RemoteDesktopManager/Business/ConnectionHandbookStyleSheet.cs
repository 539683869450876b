using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A style sheet of the data source's handbook: the CSS that documents written in Markdown are shown with.
    /// </summary>
    [Serializable]
    public class ConnectionHandbookStyleSheet
    {
        #region Properties
        public string Data { get; set; }

        public string Name { get; set; }
        #endregion
    }
}

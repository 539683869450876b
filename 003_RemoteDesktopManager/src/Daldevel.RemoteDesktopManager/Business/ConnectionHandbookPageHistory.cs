using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A past version of a documentation page of an entry ("i" inserted, "u" updated).
    /// </summary>
    [Serializable]
    public class ConnectionHandbookPageHistory
    {
        public string ConnectionHandbookPageID { get; set; }

        public string ConnectionID { get; set; }

        public string Data { get; set; }

        public string HistoryType { get; set; }

        public bool IsRevertable { get; set; }

        public DateTime ModifiedDate { get; set; }

        public string ModifiedLoggedUsername { get; set; }

        public string ModifiedUsername { get; set; }

        public string Name { get; set; }

        public int Version { get; set; }
    }
}

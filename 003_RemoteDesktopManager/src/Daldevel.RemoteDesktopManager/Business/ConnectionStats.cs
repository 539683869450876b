using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Counts kept with an entry.
    /// </summary>
    [Serializable]
    public class ConnectionStats
    {
        public int AttachmentCount { get; set; }

        public int AttachmentPrivateCount { get; set; }

        public int TodoOpenCount { get; set; }
    }
}

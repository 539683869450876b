using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a synchronizer entry: what it reads, when it runs and what it does with entries that no longer match.
    /// </summary>
    [Serializable]
    public class SyncConnection
    {
        public bool AutomaticSync { get; set; }

        public string ConnectionSubType { get; set; }

        public string EntryMismatchDestinationGroup { get; set; }

        public string EntryMismatchExpirationMessage { get; set; }

        public bool IsSilent { get; set; }

        public SyncConnectionType SyncType { get; set; }
    }
}

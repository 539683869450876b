using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The settings of a folder entry.
    /// </summary>
    [Serializable]
    public class GroupDetails
    {
        public bool AllowAddEntryInGroup { get; set; } = true;

        public string ConnectionSubType { get; set; }

        public GroupConnectionType GroupType { get; set; }

        public string Host { get; set; }

        public string IP { get; set; }

        /// <summary>
        /// Whether the folder is only implied by the group path of its entries, not saved as an entry of its own.
        /// </summary>
        public bool IsVirtual { get; set; }

        public string Domain { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }
    }
}

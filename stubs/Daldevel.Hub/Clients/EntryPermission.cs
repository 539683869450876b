// Stand-in for the maker's Daldevel.Hub client library: the rights of the current user on an entry.
using System;

namespace Daldevel.Hub.Clients
{
    public class EntryPermission
    {
        public bool ViewEntries { get; set; }

        public bool AddEntries { get; set; }

        public bool EditEntries { get; set; }

        public bool DeleteEntries { get; set; }

        public bool ExecuteEntries { get; set; }

        public bool ViewPassword { get; set; }

        public bool ViewPasswordHistory { get; set; }

        public bool ViewEntryLogs { get; set; }

        public bool ViewEntryHistory { get; set; }

        public bool ManageAttachments { get; set; }

        public bool ManageDocumentation { get; set; }
    }
}

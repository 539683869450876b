// Stand-in for the maker's Daldevel.Hub client library: the clear metadata of a vault entry.
using System;

namespace Daldevel.Hub.Clients
{
    public class EntryMetadata
    {
        public string Name { get; set; }

        public EntryType Type { get; set; }

        public int? ConnectionType { get; set; }

        public VaultVersion VaultVersion { get; set; }

        public Guid? ParentId { get; set; }

        public Guid? TargetEntryId { get; set; }

        public string SensitiveKey { get; set; }

        public string PasswordKey { get; set; }

        public int Version { get; set; }
    }
}

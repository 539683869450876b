// Stand-in for the maker's Daldevel.Hub client library: an encrypted log of an opened entry.
using System;

namespace Daldevel.Hub.Clients
{
    public class OpenedEntry
    {
        public Guid Id { get; set; }

        public Guid EntryId { get; set; }

        public Guid VaultId { get; set; }

        public string Data { get; set; }

        public Audit Audit { get; set; }
    }
}

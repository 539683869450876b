// Stand-in for the maker's Daldevel.Hub client library: an encrypted user override of an entry.
using System;

namespace Daldevel.Hub.Clients
{
    public class EntryOverride
    {
        public Guid EntryId { get; set; }

        public Guid VaultId { get; set; }

        public string Data { get; set; }
    }
}

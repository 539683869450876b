// Stand-in for the maker's Daldevel.Hub client library: a request to move entries from a vault to another.
using System;
using System.Collections.Generic;

namespace Daldevel.Hub.Clients
{
    public class MoveRequest
    {
        public Guid SourceVaultId { get; set; }

        public Guid DestinationVaultId { get; set; }

        public EntryRequest MainEntryRequest { get; set; }

        public ICollection<EntryRequest> DestinationEntryRequests { get; set; }
    }
}

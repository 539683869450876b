// Stand-in for the maker's Daldevel.Hub client library: an entry to move, with its former ID.
using System;

namespace Daldevel.Hub.Clients
{
    public class EntryRequest
    {
        public Guid OriginalId { get; set; }

        public Entry Entry { get; set; }
    }
}

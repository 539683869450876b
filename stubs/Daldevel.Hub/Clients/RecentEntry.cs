// Stand-in for the maker's Daldevel.Hub client library: an entry recently used by a user.
using System;

namespace Daldevel.Hub.Clients
{
    public class RecentEntry
    {
        public Guid EntryId { get; set; }

        public Guid VaultId { get; set; }

        public Entry Entry { get; set; }

        public DateTime Date { get; set; }
    }
}

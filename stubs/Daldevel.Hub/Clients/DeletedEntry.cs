// Stand-in for the maker's Daldevel.Hub client library: an entry in the recycle bin of a vault.
using System;

namespace Daldevel.Hub.Clients
{
    public class DeletedEntry
    {
        public Guid EntryId { get; set; }

        public string Name { get; set; }

        public Audit Audit { get; set; }
    }
}

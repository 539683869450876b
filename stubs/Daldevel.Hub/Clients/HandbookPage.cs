// Stand-in for the maker's Daldevel.Hub client library: an encrypted documentation page of an entry.
using System;

namespace Daldevel.Hub.Clients
{
    public class HandbookPage
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }

        public int Version { get; set; }

        public Audit Audit { get; set; }
    }
}

// Stand-in for the maker's Daldevel.Hub client library: a vault entry as the Hub stores it: metadata in clear, data encrypted.
using System;

namespace Daldevel.Hub.Clients
{
    public class Entry
    {
        public Guid Id { get; set; }

        public EntryMetadata Metadata { get; set; }

        public string Data { get; set; }

        public Audit Audit { get; set; }

        public EntryPermission AggregatedUserPermissions { get; set; }
    }
}

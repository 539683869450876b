// Stand-in for the maker's Daldevel.Hub client library: the answer of a migration: the entries the Hub rejected.
using System;
using System.Collections.Generic;

namespace Daldevel.Hub.Clients
{
    public class MigrateResult
    {
        public ICollection<Entry> Rejected { get; set; } = new List<Entry>();
    }
}

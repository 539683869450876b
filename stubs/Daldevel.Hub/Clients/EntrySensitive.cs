// Stand-in for the maker's Daldevel.Hub client library: the sensitive key of an entry.
using System;

namespace Daldevel.Hub.Clients
{
    public class EntrySensitive
    {
        public string SensitiveKey { get; set; }
    }
}

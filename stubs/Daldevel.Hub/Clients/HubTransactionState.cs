// Stand-in for the maker's Daldevel.Hub client library: a change stamp of the Hub.
using System;

namespace Daldevel.Hub.Clients
{
    public class HubTransactionState
    {
        public Guid Id { get; set; }

        public long Tick { get; set; }
    }
}

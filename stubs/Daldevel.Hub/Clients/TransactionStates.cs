// Stand-in for the maker's Daldevel.Hub client library: the change stamps of the system and of each vault.
using System;
using System.Collections.Generic;

namespace Daldevel.Hub.Clients
{
    public class TransactionStates
    {
        public HubTransactionState System { get; set; }

        public Dictionary<string, VaultTransactionState> Vaults { get; set; }
    }
}

// Stand-in for the maker's Daldevel.Hub client library: the change stamp of a vault.
using System;

namespace Daldevel.Hub.Clients
{
    public class VaultTransactionState : HubTransactionState
    {
    }
}

// Stand-in for the maker's Daldevel.Hub client library: a vault of the Hub.
using System;

namespace Daldevel.Hub.Clients
{
    public class Vault
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public VaultType Type { get; set; }

        public VaultState State { get; set; }

        public VaultVersion Version { get; set; }

        public VaultPermissions VaultPermissions { get; set; } = new VaultPermissions();
    }
}

// Stand-in for the maker's Daldevel.Hub client library: the vault rights given to users and groups, by their ID.
using System;
using System.Collections.Generic;

namespace Daldevel.Hub.Clients
{
    public class VaultPermissions
    {
        public Dictionary<string, VaultPermission> Users { get; set; } = new Dictionary<string, VaultPermission>();

        public Dictionary<string, VaultPermission> Groups { get; set; } = new Dictionary<string, VaultPermission>();
    }
}

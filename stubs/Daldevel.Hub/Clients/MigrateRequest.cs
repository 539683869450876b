// Stand-in for the maker's Daldevel.Hub client library: a request to migrate entries of a vault to the current version.
using System;
using System.Collections.Generic;

namespace Daldevel.Hub.Clients
{
    public class MigrateRequest
    {
        public Guid VaultId { get; set; }

        public ICollection<Entry> EntriesToMigrate { get; set; }
    }
}

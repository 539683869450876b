// Stand-in for the maker's Daldevel.Hub client library: the user the Hub client is logged in as.
using System;

namespace Daldevel.Hub.Clients
{
    public class AuthenticatedUser : User
    {
        public Guid VaultId { get; set; }

        public SystemPermission SystemPermission { get; set; }
    }
}

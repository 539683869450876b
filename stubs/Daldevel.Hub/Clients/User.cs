// Stand-in for the maker's Daldevel.Hub client library: a Hub user.
using System;

namespace Daldevel.Hub.Clients
{
    public class User
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public bool IsAdministrator { get; set; }

        public bool CanAccessOffline { get; set; }

        public bool IsEnabled { get; set; }

        public Audit Audit { get; set; }
    }
}

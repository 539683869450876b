// Stand-in for the maker's Daldevel.Hub client library: a user as named in the history and logs.
using System;

namespace Daldevel.Hub.Clients
{
    public class UserHistory
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }
    }
}

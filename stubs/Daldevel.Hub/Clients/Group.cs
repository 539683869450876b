// Stand-in for the maker's Daldevel.Hub client library: a Hub user group.
using System;
using System.Collections.Generic;

namespace Daldevel.Hub.Clients
{
    public class Group
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public ICollection<Guid> UserIds { get; set; } = new List<Guid>();
    }
}

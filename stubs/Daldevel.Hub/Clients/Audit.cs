// Stand-in for the maker's Daldevel.Hub client library: the creation and modification stamps of a Hub object.
using System;

namespace Daldevel.Hub.Clients
{
    public class Audit
    {
        public Guid CreatedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public Guid ModifiedBy { get; set; }

        public DateTime ModifiedDate { get; set; }
    }
}

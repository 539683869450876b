// Stand-in for the maker's Daldevel.Hub client library: the system rights of the current user.
using System;

namespace Daldevel.Hub.Clients
{
    public class SystemPermission
    {
        public bool ManageEntryTemplates { get; set; }

        public bool ManagePasswordTemplates { get; set; }
    }
}

// Stand-in for the maker's Daldevel.Hub client library: the system settings of a Hub.
using System;

namespace Daldevel.Hub.Clients
{
    public class SystemSettings
    {
        public Guid Id { get; set; }

        public Guid? PasswordTemplateId { get; set; }

        public bool AllowUserVault { get; set; }

        public PasswordTemplateEnforcement PasswordTemplateEnforcement { get; set; }
    }
}

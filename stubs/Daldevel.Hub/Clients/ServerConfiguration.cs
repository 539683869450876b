// Stand-in for the maker's Daldevel.Hub client library: the public configuration of a Hub server.
using System;

namespace Daldevel.Hub.Clients
{
    public class ServerConfiguration
    {
        public IntegrationConfiguration Integration { get; set; }

        public bool ForceTwoFactorUnlocking { get; set; }

        public bool IsLoginViaOrganizationEnabled { get; set; }

        public string OrganizationId { get; set; }
    }
}

// Stand-in for the maker's Daldevel.Hub client library: the client versions a Hub server accepts.
using System;

namespace Daldevel.Hub.Clients
{
    public class IntegrationConfiguration
    {
        public string MinimalRDMVersion { get; set; }

        public string MaximalRDMVersion { get; set; }
    }
}

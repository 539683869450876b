// Stand-in for the maker's Daldevel.Hub client library: the answer of the Hub pre-login: the user and the Hub key encrypted for the device.
using System;

namespace Daldevel.Hub.Clients
{
    public class AuthenticationResult
    {
        public AuthenticatedUser AuthenticatedUser { get; set; }

        public string EncryptedHubKey { get; set; }
    }
}

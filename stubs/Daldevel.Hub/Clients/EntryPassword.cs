// Stand-in for the maker's Daldevel.Hub client library: the password key of an entry.
using System;

namespace Daldevel.Hub.Clients
{
    public class EntryPassword
    {
        public string PasswordKey { get; set; }
    }
}

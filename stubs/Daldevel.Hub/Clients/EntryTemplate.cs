// Stand-in for the maker's Daldevel.Hub client library: an entry template of the Hub.
using System;

namespace Daldevel.Hub.Clients
{
    public class EntryTemplate : Entry
    {
    }
}

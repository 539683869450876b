// Stand-in for the maker's Daldevel.Hub client library: the kind of a vault entry.
namespace Daldevel.Hub.Clients
{
    public enum EntryType
    {
        Connection = 0,
        Folder = 1,
        Shortcut = 2
    }
}

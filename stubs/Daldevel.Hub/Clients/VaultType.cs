// Stand-in for the maker's Daldevel.Hub client library: the kind of a vault.
namespace Daldevel.Hub.Clients
{
    public enum VaultType
    {
        Shared = 0,
        Private = 1
    }
}

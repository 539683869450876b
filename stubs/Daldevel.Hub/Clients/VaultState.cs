// Stand-in for the maker's Daldevel.Hub client library: the state of a vault.
namespace Daldevel.Hub.Clients
{
    public enum VaultState
    {
        Active = 1
    }
}

// Stand-in for the maker's Daldevel.Hub client library: the format version of a vault or entry.
namespace Daldevel.Hub.Clients
{
    public enum VaultVersion
    {
        Website = 1,
        WindowsFramework_2 = 2
    }
}

// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: whether an existing session log is written over.
namespace Daldevel.Protocols
{
    public enum LogOverwriteResponse
    {
        Yes,
        No
    }
}

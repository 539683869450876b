// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: the kind of a line that a terminal session writes to its log.
namespace Daldevel.Protocols
{
    public enum LogType
    {
        Failure,
        Info
    }
}

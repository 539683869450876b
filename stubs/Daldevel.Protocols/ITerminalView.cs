// Stand-in for the maker's Daldevel.Protocols library, which can't be had here: a terminal session shown in a terminal control.
namespace Daldevel.Protocols
{
    public interface ITerminalView
    {
        VT100Terminal TerminalControl { get; }
    }
}

// Stand-in for the maker's Daldevel.Drawing library, which can't be had here: the type that the code names.
namespace Daldevel.Drawing
{
    public struct Color
    {
    }
}

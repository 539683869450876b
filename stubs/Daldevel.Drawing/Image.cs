// Stand-in for the maker's Daldevel.Drawing library, which can't be had here: the members that the code calls.
namespace Daldevel.Drawing
{
    public class Image
    {
    }
}

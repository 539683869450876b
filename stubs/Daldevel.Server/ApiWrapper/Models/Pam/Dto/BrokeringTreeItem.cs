// Stand-in for the maker's Daldevel.Server client library, which can't be had here: the type that the code names.
namespace Daldevel.Server.ApiWrapper.Models.Pam.Dto
{
    public class BrokeringTreeItem
    {
    }
}

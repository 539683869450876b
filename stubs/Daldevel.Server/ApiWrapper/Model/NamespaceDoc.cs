// Stand-in for Daldevel.Server (API wrapper models): PowerShellManager imports this namespace and calls none of its types, so it holds only this marker.
namespace Daldevel.Server.ApiWrapper.Model
{
    internal static class NamespaceDoc
    {
    }
}

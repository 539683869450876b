// Stand-in for Daldevel.Cloud (API wrapper): PrivateKeyManager imports this namespace and calls none of its types, so it holds only this marker.
namespace Daldevel.Cloud.ApiWrapper.ApiWrapper
{
    internal static class NamespaceDoc
    {
    }
}

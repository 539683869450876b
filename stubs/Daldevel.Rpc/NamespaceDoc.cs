// Stand-in for the maker's Daldevel.Rpc library: the namespace that the code imports.
namespace Daldevel.Rpc
{
    /// <summary>
    /// The Daldevel.Rpc namespace: SelectGroupWindow imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

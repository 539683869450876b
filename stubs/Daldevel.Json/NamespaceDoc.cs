// Stand-in for the maker's Daldevel.Json library: the namespace that the code imports.
namespace Daldevel.Json
{
    /// <summary>
    /// The Daldevel.Json namespace: DataSourceService.Hub imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

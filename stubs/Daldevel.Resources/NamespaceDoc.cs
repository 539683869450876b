// Stand-in for the maker's Daldevel.Resources library: the namespace that the code imports.
namespace Daldevel.Resources
{
    /// <summary>
    /// The Daldevel.Resources namespace: DaldevelHubDataSourceManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

// Stand-in for the maker's Daldevel.Images library: the namespace that the code imports.
namespace Daldevel.Images
{
    /// <summary>
    /// The Daldevel.Images namespace: SessionMenu imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

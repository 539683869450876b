// Stand-in for the maker's Daldevel.UnixUtils library: the namespace that the code imports.
namespace Daldevel.UnixUtils
{
    /// <summary>
    /// The Daldevel.UnixUtils namespace: UIService imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

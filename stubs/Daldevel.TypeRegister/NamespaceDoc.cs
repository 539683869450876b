// Stand-in for the maker's Daldevel.TypeRegister library: the namespace that the code imports.
namespace Daldevel.TypeRegister.Business
{
    /// <summary>
    /// The Daldevel.TypeRegister business namespace: SolroTiarkDashboardManager imports it and uses none of its types, so it holds only this marker.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}

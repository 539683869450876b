// The namespace that ActionManager imports; none of its types is called yet.
namespace Daldevel.RemoteDesktopManager.Settings
{
    internal static class NamespaceDoc
    {
    }
}

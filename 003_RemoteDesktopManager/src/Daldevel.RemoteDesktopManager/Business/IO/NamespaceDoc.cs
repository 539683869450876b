// The namespace that ConnectionEngine imports; none of its types is called yet.
namespace Daldevel.RemoteDesktopManager.Business.IO
{
    internal static class NamespaceDoc
    {
    }
}

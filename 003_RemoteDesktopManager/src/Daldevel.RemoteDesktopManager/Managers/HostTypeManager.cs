using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class HostTypeManager
    {
        internal static bool IsRepositorySupported => HostTypeService.IsRepositorySupported;
    }
}

/*
 * Exposes the sync type descriptors from SyncTypeService, read again on each access.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class SyncTypeManager
    {
        internal static SyncTypeDescriptor[] Descriptors => SyncTypeService.Descriptors;
    }
}

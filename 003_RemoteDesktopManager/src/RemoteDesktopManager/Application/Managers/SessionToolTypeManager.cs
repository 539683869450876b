/*
 * Exposes the session tool type descriptors and finds one by its connection type and sub-type
 * string, with both values passed to SessionToolTypeService unchanged.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class SessionToolTypeManager
    {
        internal static SessionToolConnectionTypeDescriptor[] Descriptors => SessionToolTypeService.Descriptors;

        internal static SessionToolConnectionTypeDescriptor Find(SessionToolConnectionType connectionType, string subType) => SessionToolTypeService.Find(connectionType, subType);
    }
}

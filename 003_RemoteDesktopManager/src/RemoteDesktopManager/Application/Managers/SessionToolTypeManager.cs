using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class SessionToolTypeManager
    {
        internal static SessionToolConnectionTypeDescriptor[] Descriptors => SessionToolTypeService.Descriptors;
    }
}

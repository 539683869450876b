using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    static class ContactTypeManager
    {
        internal static ContactTypeDescriptor[] Descriptors
            => ContactTypeService.Descriptors;
    }
}

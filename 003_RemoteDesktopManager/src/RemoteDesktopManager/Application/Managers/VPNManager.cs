using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class VPNManager
    {
        internal static VPNTypeDescriptor[] Descriptors => VPNService.Descriptors;

        internal static VPNTypeDescriptor Find(VPNApplication vpnApplication, string applicationSubType)
        {
            return VPNService.Find(vpnApplication, applicationSubType);
        }
    }
}

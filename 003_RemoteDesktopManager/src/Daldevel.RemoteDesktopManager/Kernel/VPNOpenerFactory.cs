using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Makes the openers of the VPN types.
    /// </summary>
    public static class VPNOpenerFactory
    {
        #region Methods
        public static VPNOpener OpenerForAddOnVPNTypeDescriptor(AddOnVPNTypeDescriptor typeDescriptor)
        {
            return new VPNOpener(typeDescriptor);
        }
        #endregion
    }
}

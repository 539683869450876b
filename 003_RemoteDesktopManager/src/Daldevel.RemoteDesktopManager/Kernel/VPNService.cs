using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The kinds of VPN that an entry can open, one descriptor each, and the one of an entry's VPN.
    /// </summary>
    public static class VPNService
    {
        #region Members
        private static VPNTypeDescriptor[] descriptors;
        #endregion

        #region Properties
        public static VPNTypeDescriptor[] Descriptors => descriptors ?? (descriptors = DescriptorService.CreateAll<VPNTypeDescriptor>());
        #endregion

        #region Methods
        /// <summary>
        /// The descriptor of a VPN application; for the applications that have sub-types (add-ons), the one of that sub-type.
        /// </summary>
        public static VPNTypeDescriptor Find(VPNApplication vpnApplication, string applicationSubType)
        {
            return Descriptors.FirstOrDefault(d => d.Application == vpnApplication
                && (string.IsNullOrEmpty(d.ApplicationSubType) || string.Equals(d.ApplicationSubType, applicationSubType, StringComparison.OrdinalIgnoreCase)));
        }
        #endregion
    }
}

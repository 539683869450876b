/*
 * Opens and closes VPNs for connections, checks whether a connection's VPN can be linked, and
 * finds VPN type descriptors, all through VPNService. OpenVPN returns a VpnResult, while CloseVPN
 * returns only a bool.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class VPNManager
    {
        internal static VPNTypeDescriptor[] Descriptors => VPNService.Descriptors;

        /// <summary>
        /// forceClose defaults to false, and the service decides what it changes.
        /// </summary>
        internal static bool CloseVPN(Connection connection, bool forceClose = false)
        {
            return VPNService.CloseVPN(connection, forceClose);
        }

        /// <summary>
        /// The open parameter is optional and passed as null when left out.
        /// </summary>
        internal static VpnResult OpenVPN(Connection connection, OpenConnectionParameter parameter = null)
        {
            return VPNService.OpenVPN(connection, parameter);
        }

        /// <summary>
        /// A descriptor is found by its VPN application and sub-type string, both passed unchanged.
        /// </summary>
        internal static VPNTypeDescriptor Find(VPNApplication vpnApplication, string applicationSubType)
        {
            return VPNService.Find(vpnApplication, applicationSubType);
        }

        internal static bool IsLinkableVPN(Connection connection)
        {
            return VPNService.IsLinkableVPN(connection);
        }
    }
}

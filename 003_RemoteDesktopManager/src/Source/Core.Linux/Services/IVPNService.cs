/*
 * Binds the generic connection-type service to VPN application and descriptor types. It adds
 * operations to open, close, group and list VPN connections and to show a wait.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IVPNService : IBaseConnectionTypeService<VPNApplication, VPNTypeDescriptor>
    {
        /// <summary>
        /// forceClose defaults to false; the bool reports the outcome.
        /// </summary>
        bool CloseVPN(Connection connection, bool forceClose = false);

        string[] GetAllVPNGroupName(Connection[] connections);

        OpenedConnection[] GetOpenedConnections();

        bool IsExcludedType(VPNTypeDescriptor vpnTypeDescriptor);

        bool IsLinkableVPN(Connection connection);

        /// <summary>
        /// parameter is optional and defaults to null.
        /// </summary>
        VpnResult OpenVPN(Connection connection, OpenConnectionParameter parameter = null);

        /// <summary>
        /// waitTime is passed as an int.
        /// </summary>
        void ShowWaitVPN(int waitTime);
    }
}

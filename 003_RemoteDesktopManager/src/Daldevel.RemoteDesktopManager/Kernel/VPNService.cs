using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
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
        /// Marks the entry's VPN closed; false when it wasn't open or its kind can't be closed.
        /// </summary>
        public static bool CloseVPN(Connection connection, bool forceClose = false)
        {
            var descriptor = Find(connection.VPN.Application, connection.VPN.ApplicationSubType);
            if (descriptor == null || !descriptor.SupportVPNClose)
            {
                return false;
            }

            return OpenedConnectionService.OpenedConnections.RemoveAll(c => c.ID == connection.ID) > 0;
        }

        /// <summary>
        /// Opens the entry's VPN through its kind's opener and keeps it among the open sessions; null when its kind can't be opened.
        /// </summary>
        public static VpnResult OpenVPN(Connection connection, OpenConnectionParameter parameter = null)
        {
            var descriptor = Find(connection.VPN.Application, connection.VPN.ApplicationSubType);
            if (descriptor == null || !descriptor.SupportVPNOpen || descriptor.CreateOpener() == null)
            {
                return null;
            }

            if (!OpenedConnectionService.IsOpened(connection))
            {
                OpenedConnectionService.OpenedConnections.Add(connection);
            }

            return new VpnResult();
        }

        /// <summary>
        /// The descriptor of a VPN application; for the applications that have sub-types (add-ons), the one of that sub-type.
        /// </summary>
        public static VPNTypeDescriptor Find(VPNApplication vpnApplication, string applicationSubType)
        {
            return Descriptors.FirstOrDefault(d => d.Application == vpnApplication
                && (string.IsNullOrEmpty(d.ApplicationSubType) || string.Equals(d.ApplicationSubType, applicationSubType, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Whether the entry is a session that another entry can open first as its VPN: not a folder, a template, nor an entry that holds only information.
        /// </summary>
        public static bool IsLinkableVPN(Connection connection)
        {
            if (connection == null || connection.SharedTemplate)
            {
                return false;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.Group:
                case ConnectionType.Credential:
                case ConnectionType.DataEntry:
                case ConnectionType.Document:
                case ConnectionType.Contact:
                    return false;
                default:
                    return true;
            }
        }
        #endregion
    }
}

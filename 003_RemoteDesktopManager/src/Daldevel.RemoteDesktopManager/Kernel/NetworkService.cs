using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The network adapters of this computer.
    /// </summary>
    public static class NetworkService
    {
        #region Methods
        /// <summary>
        /// The IPv4 broadcast address of the adapter named (by its name or its description): its address with every host bit
        /// of its mask set; null when there is no such adapter or it has no IPv4 address.
        /// </summary>
        public static string GetBroadcastAddress(string adapterName)
        {
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(a => string.Equals(a.Name, adapterName, StringComparison.OrdinalIgnoreCase) || string.Equals(a.Description, adapterName, StringComparison.OrdinalIgnoreCase));
            UnicastIPAddressInformation unicast = adapter?.GetIPProperties().UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetwork);
            if (unicast == null)
            {
                return null;
            }

            byte[] address = unicast.Address.GetAddressBytes();
            byte[] mask = unicast.IPv4Mask.GetAddressBytes();
            return new IPAddress(address.Select((value, i) => (byte)(value | ~mask[i])).ToArray()).ToString();
        }
        #endregion
    }
}

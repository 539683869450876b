// Stand-in for NetworkUtils of the maker's Daldevel.Utils library, which can't be had here: no outside service can tell the public address,
// so the address is this machine's first IPv4 address that is up and not a loopback one (empty when there is none).
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Daldevel.Utils
{
    public static class NetworkUtils
    {
        public static string GetPublicIPAddress()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => a.ToString())
                    .FirstOrDefault() ?? string.Empty;
            }
            catch (NetworkInformationException)
            {
                return string.Empty;
            }
        }
    }
}

/*
 * Describes an application-category VPN kind whose domain, host, password and user name are all
 * stored on the connection's VPN object, with the host kept in its Name. The host repository flag
 * is copied from HostTypeManager when the descriptor is built, and listing opened connections
 * returns an empty array. A null connection makes the getters return null and the setters return
 * without writing.
 */
using System.Linq;using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class MicrosoftVPNTypeDescriptor : VPNTypeDescriptor
    {
        public MicrosoftVPNTypeDescriptor() : base(BusinessResources.VPNApplication_Microsoft, SvgNames.MicrosoftVPN)
        {
            Category = VPNTypeCategory.Application;
            // Assigned once in the constructor, so this descriptor keeps the value HostTypeManager
            // reported at that moment.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override VPNApplication Application => VPNApplication.MicrosoftVpn;
        public override bool SupportCredentials => true;

        public override string GetDomain(Connection connection)
        {
            return connection == null ? null : (connection.VPN.Domain);
        }

        public override string GetHost(Connection connection)
        {
            // The host is the VPN object's Name, the same field SetHost writes.
            return connection == null ? null : (connection.VPN.Name);
        }

        public override OpenedConnection[] GetOpenedConnections()
        {
            // Always a new empty array, never null, so callers can enumerate the result directly.
            return new OpenedConnection[0];
        }

        public override string GetPassword(Connection connection)
        {
            return connection == null ? null : (connection.VPN.Password);
        }

        public override string GetUserName(Connection connection)
        {
            return connection == null ? null : (connection.VPN.UserName);
        }

        public override void SetDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }
          connection.VPN.Domain = domain;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

          // Storing the host in Name means GetHost on this connection returns exactly this string
          // next time.
          connection.VPN.Name = host;
        }

        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

          // The password is stored as given, so a null value replaces any earlier one.
          connection.VPN.Password = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

          connection.VPN.UserName = userName;
        }
    }
}

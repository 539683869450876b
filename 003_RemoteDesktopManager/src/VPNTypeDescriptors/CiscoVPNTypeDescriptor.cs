/*
 * Describes an application-category VPN kind whose credentials use dedicated Cisco fields on the
 * VPN object instead of the shared UserName and Password. Domain assignments are discarded. A null
 * connection gives null from the getters and makes the setters return.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class CiscoVPNTypeDescriptor : VPNTypeDescriptor
    {
        public CiscoVPNTypeDescriptor() : base(BusinessResources.VPNApplication_Cisco, SvgNames.Cisco)
        {
            Category = VPNTypeCategory.Application;
        }

        public override VPNApplication Application => VPNApplication.CiscoAnyConnect;
        public override bool SupportCredentials => true;

        public override string GetPassword(Connection connection)
        {
            // This reads CiscoPassword, not Password, so a password stored by another descriptor
            // on the same connection is not returned here.
            return connection == null ? null : (connection.VPN.CiscoPassword);
        }

        public override string GetUserName(Connection connection)
        {
            return connection == null ? null : (connection.VPN.CiscoUserName);
        }

        /// <summary>
        /// Empty body: the domain passed in is dropped.
        /// </summary>
        public override void SetDomain(Connection connection, string domain)
        {
        }

        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }
            // Only CiscoPassword changes; the VPN object's shared Password field keeps its value.
            connection.VPN.CiscoPassword = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }
            // Only CiscoUserName is written, so the shared UserName stays as it was.
            connection.VPN.CiscoUserName = userName;
        }
    }
}

/*
 * Describes an embedded-only proxy tunnel VPN kind, marked as existing, that keeps no credentials
 * of its own. Its domain, password and user name getters return null for any connection, and the
 * matching setters ignore their input.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class ExistingProxyTunnelVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ExistingProxyTunnelVPNTypeDescriptor() : base(BusinessResources.VPNApplication_ExistingProxyTunnel, SvgNames.ProxyTunnel)
        {
            Category = VPNTypeCategory.MultiSessions;
            IsEmbeddedOnly = true;
        }

        public override VPNApplication Application => VPNApplication.ProxyTunnelExisting;
        public override bool Existing => true;

        public override string GetDomain(Connection connection)
        {
            // The connection is never read, so even a null connection is accepted and null comes
            // back.
            return null;
        }

        public override string GetPassword(Connection connection)
        {
            return null;
        }

        public override string GetUserName(Connection connection)
        {
            return null;
        }

        /// <summary>
        /// Empty body: the domain passed in is dropped, and GetDomain keeps returning null
        /// afterwards.
        /// </summary>
        public override void SetDomain(Connection connection, string domain)
        {
        }

        public override void SetPassword(Connection connection, string password)
        {
        }

        public override void SetUserName(Connection connection, string userName)
        {
        }
    }
}

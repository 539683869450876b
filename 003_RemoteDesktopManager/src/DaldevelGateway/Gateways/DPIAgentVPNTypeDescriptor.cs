/*
 * Describes an embedded-only gateway VPN kind that is marked as existing, with both opening and
 * closing switched off. Password and user name are not stored on a VPN object; they are handed to
 * the connection's own SetPassword and SetUserName.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class DaldevelGatewayVPNTypeDescriptor : VPNTypeDescriptor
    {
        public DaldevelGatewayVPNTypeDescriptor() : base(BusinessResources.VPNApplication_DaldevelGateway, SvgNames.DaldevelGateway)
        {
            Category = VPNTypeCategory.MultiSessions;
            IsEmbeddedOnly = true;
        }

        public override VPNApplication Application => VPNApplication.DaldevelGateway;
        public override bool Existing => true;

        public override bool SupportVPNClose => false;
        public override bool SupportVPNOpen => false;

        public override void SetPassword(Connection connection, string password)
        {
            // The connection is not null-checked here, so a null connection throws
            // NullReferenceException.
            connection.SetPassword(password);
        }

        public override void SetUserName(Connection connection, string userName)
        {
            connection.SetUserName(userName);
        }
    }
}

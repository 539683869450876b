/*
 * Describes an embedded-only bastion VPN kind, marked as existing, with opening and closing
 * switched off and its own opener type. It accepts only RDP configured, RDP managed and VNC
 * connections. Password and user name assignments are ignored.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class WaykBastionVPNTypeDescriptor : VPNTypeDescriptor
    {
        public WaykBastionVPNTypeDescriptor() : base(BusinessResources.VPNApplication_WaykBastion, SvgNames.WaykDen)
        {
            Category = VPNTypeCategory.MultiSessions;
            IsEmbeddedOnly = true;
        }

        public override VPNApplication Application => VPNApplication.WaykBastion;
        public override bool Existing => true;

        public override bool SupportVPNClose => false;
        public override bool SupportVPNOpen => false;

        public override VPNOpeners.VPNOpener CreateOpener()
        {
            // A new opener is created on each call, so no opener state is shared between uses of
            // this descriptor.
            return new VPNOpeners.VPNExistingWaykBastionOpener();
        }

        public override bool IsConnectionSupported(Connection connection)
        {
            var ret = false;
            if (connection != null)
            {
                // Any other connection type, like a null connection, leaves ret false; for
                // example, an SSH connection is rejected.
                switch (connection.ConnectionType)
                {
                    case ConnectionType.RDPConfigured:
                    case ConnectionType.RDPManaged:
                    case ConnectionType.VNC:
                        ret = true;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Empty body: credentials passed in are dropped and nothing on the connection changes.
        /// </summary>
        public override void SetPassword(Connection connection, string password)
        {
        }

        public override void SetUserName(Connection connection, string userName)
        {
        }
    }
}

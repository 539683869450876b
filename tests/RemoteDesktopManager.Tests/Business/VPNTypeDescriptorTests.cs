using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Business
{
    public class VPNTypeDescriptorTests
    {
        [Fact]
        public void TheVPNTypeOfAnEntryIsFoundByItsApplicationAndReadsTheEntrysVPNCredentials()
        {
            var connection = new Connection { Name = "Office", ConnectionType = ConnectionType.RDPConfigured };
            connection.VPN.Application = VPNApplication.CiscoAnyConnect;
            connection.VPN.CiscoUserName = "alice";

            var descriptor = VPNManager.Find(connection.VPN.Application, connection.VPN.ApplicationSubType);

            Assert.IsType<CiscoVPNTypeDescriptor>(descriptor);
            Assert.Contains(descriptor, VPNManager.Descriptors);
            Assert.Equal("alice", descriptor.GetUserName(connection));
        }
    }
}

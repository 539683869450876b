using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Managers
{
    public class MigrationConnectionManagerTests
    {
        [Fact]
        public void MigratingAnEntryTakesTheGroupOffItsSubEntries()
        {
            var parent = new Connection { Name = "Server", Group = "Servers" };
            var child = new Connection { Name = "Console", Group = "Servers" };
            parent.AddChild(child);

            MigrationConnectionManager.MigrateConnection(null, parent);

            Assert.Equal("Servers", parent.Group);
            Assert.Equal(string.Empty, child.Group);
            Assert.Equal(9, MigrationConnectionManager.Actions.Length);
        }
    }
}

using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class ProgramTests
    {
        [Fact]
        public void TheMainWindowComesUpOnTheLocalDataSourceAndShowsItsEntries()
        {
            using (var home = new ProgramHome())
            {
                var entry = new Connection { Name = "Build server", Group = "Servers", Host = "build01", ConnectionType = ConnectionType.RDPConfigured };

                var window = home.Start(entry);
                window.SelectConnection(entry);

                Assert.True(window.Visible);
                Assert.Equal(entry.ID, window.CurrentConnectionWithGroup.ID);
                Assert.Equal("Servers", window.CurrentGroup);
                window.Destroy();
            }
        }
    }
}

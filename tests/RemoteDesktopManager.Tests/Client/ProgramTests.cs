using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class ProgramTests
    {
        [Fact]
        public void TheMainWindowComesUpOnTheLocalDataSourceAndShowsItsEntries()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-start-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            try
            {
                var entry = new Connection { Name = "Build server", Group = "Servers", Host = "build01", ConnectionType = ConnectionType.RDPConfigured };
                new SQLiteConnectionDataSource { Database = Path.Combine(home, "data", "RemoteDesktopManager", "Connections.db") }.SaveConnection(entry);

                var window = global::Client.Program.Start();
                window.SelectConnection(entry);

                Assert.True(window.Visible);
                Assert.Equal(entry.ID, window.CurrentConnectionWithGroup.ID);
                Assert.Equal("Servers", window.CurrentGroup);
                window.Destroy();
            }
            finally
            {
                Daldevel.RemoteDesktopManager.Kernel.UIService.Register(null);
                Daldevel.RemoteDesktopManager.Managers.UIManager.UnregisterModalWindow();
                Daldevel.RemoteDesktopManager.Managers.UIManager.FrmMain = null;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                if (Directory.Exists(home))
                {
                    Directory.Delete(home, true);
                }
            }
        }
    }
}

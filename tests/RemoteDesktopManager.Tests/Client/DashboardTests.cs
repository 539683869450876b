using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Client.Views.Dashboard;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class DashboardTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "rdm-dashboard-" + Guid.NewGuid());

        public DashboardTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.home, "data"));
        }

        public void Dispose()
        {
            UIManager.FrmMain = null;
            Daldevel.RemoteDesktopManager.Kernel.UIService.Register(null);
            Daldevel.RemoteDesktopManager.Managers.UIManager.UnregisterModalWindow();
            DataSourceService.DataSource = null;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            if (Directory.Exists(this.home))
            {
                Directory.Delete(this.home, true);
            }
        }

        [Fact]
        public void SelectingAGroupInTheMainWindowShowsTheGroupDashboard()
        {
            this.Save(new Connection { Name = "Servers", Group = "Servers", ConnectionType = ConnectionType.Group },
                new Connection { Name = "Build server", Group = "Servers", Host = "build01", ConnectionType = ConnectionType.RDPConfigured });
            var window = global::Client.Program.Start();
            try
            {
                window.SelectGroup("Servers", ConnectionRootType.None);

                var dashboard = (EmbeddedDashboardView)Field(window, "dashboard");
                var groupView = dashboard.Children.OfType<DashboardGroupView>().Single();
                Assert.Equal(nameof(DashboardGroupView), dashboard.VisibleChildName);
                Assert.Equal("Servers", ((Gtk.Label)Field(groupView, "connectionName")).Text);
            }
            finally
            {
                window.Destroy();
            }
        }

        [Fact]
        public void TheRootOverviewCountsTheEntriesByKind()
        {
            this.Save(new Connection { Name = "Servers", Group = "Servers", ConnectionType = ConnectionType.Group },
                new Connection { Name = "Build server", Group = "Servers", Host = "build01", ConnectionType = ConnectionType.RDPConfigured },
                new Connection { Name = "Web server", Group = "Servers", Host = "web01", ConnectionType = ConnectionType.RDPConfigured },
                new Connection { Name = "Admin", Group = "Servers", ConnectionType = ConnectionType.Credential });
            var window = global::Client.Program.Start();
            try
            {
                var html = RootDashboardOverviewManager.GenerateHtml(false, false);

                Assert.Contains("Session (2)", html);
                Assert.Contains("Credential (1)", html);
                Assert.Contains("Folder (1)", html);
            }
            finally
            {
                window.Destroy();
            }
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private void Save(params Connection[] connections)
        {
            var dataSource = new SQLiteConnectionDataSource { Database = Path.Combine(this.home, "data", "RemoteDesktopManager", "Connections.db") };
            foreach (var connection in connections)
            {
                dataSource.SaveConnection(connection);
            }
        }
    }
}

using System;
using System.Linq;
using Client.Views.Dashboard;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class DashboardTests : IDisposable
    {
        private readonly ProgramHome home = new ProgramHome();

        public void Dispose()
        {
            this.home.Dispose();
        }

        [Fact]
        public void SelectingAGroupInTheMainWindowShowsTheGroupDashboard()
        {
            var window = this.home.Start(new Connection { Name = "Servers", Group = "Servers", ConnectionType = ConnectionType.Group },
                new Connection { Name = "Build server", Group = "Servers", Host = "build01", ConnectionType = ConnectionType.RDPConfigured });
            try
            {
                window.SelectGroup("Servers", ConnectionRootType.None);

                var dashboard = ModalAnswer.Field<EmbeddedDashboardView>(window, "dashboard");
                var groupView = dashboard.Children.OfType<DashboardGroupView>().Single();
                Assert.Equal(nameof(DashboardGroupView), dashboard.VisibleChildName);
                Assert.Equal("Servers", ModalAnswer.Field<Gtk.Label>(groupView, "connectionName").Text);
            }
            finally
            {
                window.Destroy();
            }
        }

        [Fact]
        public void AnSshEntryShowsTheEntryDashboardWhoseOverviewHoldsHostAndUserAndMasksThePassword()
        {
            var entry = new Connection { Name = "Build server", Terminal = { Host = "build01", Username = "alice", Password = "s3cret" }, ConnectionType = ConnectionType.SSHShell };
            var window = this.home.Start(entry);
            try
            {
                window.SelectConnection(entry);

                var html = HtmlExportManager.Export(new System.Collections.Generic.List<Connection> { entry }, entry.Name, new HtmlExportParameters { Mode = HtmlExportMode.Expanded });
                Assert.Equal(nameof(DashboardConnectionView), ModalAnswer.Field<EmbeddedDashboardView>(window, "dashboard").VisibleChildName);
                Assert.Contains("<td>build01</td>", html);
                Assert.Contains("<td>alice</td>", html);
                Assert.DoesNotContain("s3cret", html);
            }
            finally
            {
                window.Destroy();
            }
        }

        [Fact]
        public void TheRootOverviewCountsTheEntriesByKind()
        {
            var window = this.home.Start(new Connection { Name = "Servers", Group = "Servers", ConnectionType = ConnectionType.Group },
                new Connection { Name = "Build server", Group = "Servers", Host = "build01", ConnectionType = ConnectionType.RDPConfigured },
                new Connection { Name = "Web server", Group = "Servers", Host = "web01", ConnectionType = ConnectionType.RDPConfigured },
                new Connection { Name = "Admin", Group = "Servers", ConnectionType = ConnectionType.Credential });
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
    }
}

using System.Threading;
using Client.IPC;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class ProtocolHandlerTests
    {
        // A later instance started with an rdm:// link hands it over to the running one (as Program.Main does), whose
        // RDMProxy hands it to ProtocolHandlerManager: "view" selects the entry. Once the running one stops, none listens.
        [Fact]
        public void AnRdmLinkHandedOverByALaterInstanceSelectsTheEntryInTheRunningOne()
        {
            using (var home = new ProgramHome())
            {
                var entry = new Connection { Name = "Build server", Host = "build01", ConnectionType = ConnectionType.SSHShell };
                var other = new Connection { Name = "Web server", Host = "web01", ConnectionType = ConnectionType.SSHShell };
                var window = home.Start(other, entry);
                window.SelectConnection(other);
                RDMProxyChannel.Listen(new RDMProxy());
                var sent = false;
                var link = $"rdm://view?DataSource={DataSourceManager.DBID}&Session={entry.ID}";
                new Thread(() => sent = RDMProxyChannel.Send(new[] { link })).Start();
                var ticks = 0;
                GLib.Timeout.Add(50, () =>
                {
                    var done = window.CurrentConnection?.ID == entry.ID || ++ticks > 100;
                    if (done)
                    {
                        Gtk.Application.Quit();
                    }

                    return !done;
                });
                Gtk.Application.Run();
                RDMProxyChannel.Stop();

                Assert.True(sent);
                Assert.Equal(entry.ID, window.CurrentConnection?.ID);
                Assert.False(RDMProxyChannel.Send(new[] { link }));
                window.Destroy();
            }
        }
    }
}

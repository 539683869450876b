using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Client.Interfaces;
using Client.Menus;
using Client.Views;
using Client.Views.Embedded;
using Client.Windows;
using Client.Windows.Reports;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Reports;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// Sessions opened and closed from the session menu of the started program (ActionManager.OpenConnections and
    /// CloseConnection): each kind's embedded view in a tab beside the dashboard, connected to a local server.
    /// </summary>
    [Collection("Gtk")]
    public class SessionTests : IDisposable
    {
        private readonly ProgramHome home = new ProgramHome();


        public void Dispose()
        {
            this.home.Dispose();
        }

        [Fact]
        public void AnSshShellSignsInWithTheEntrysKeyRunsItsCommandLineAndClosesFromTheMenu()
        {
            using (var server = new SshServer())
            {
                var entry = new Connection { Name = "Build shell", ConnectionType = ConnectionType.SSHShell, CommandLine = "echo rdm-$((6*7))" };
                entry.Terminal.Host = "127.0.0.1";
                entry.Terminal.HostPort = server.Port;
                entry.Terminal.Username = Environment.UserName;
                entry.Terminal.PrivateKeyData = server.UserKey;
                var window = this.home.Start(entry);

                var view = Open(window, entry);

                Assert.True(Pump(() => Text(view).Contains("rdm-42")), "shell output: " + Text(view));
                Close(window, entry);
                Assert.True(Pump(() => server.Log.Contains("Disconnected from user")), server.Log);
                window.Destroy();
            }
        }

        [Fact]
        public void AnEntryBehindAnSshTunnelGatewayOpensTheTunnelFirstAndConnectsThroughIt()
        {
            using (var server = new SshServer())
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var forwarded = FreePort();
                var tunnel = new Connection { Name = "Bastion", ConnectionType = ConnectionType.NativeSshTunnel };
                tunnel.Terminal.Host = "127.0.0.1";
                tunnel.Terminal.HostPort = server.Port;
                tunnel.Terminal.Username = Environment.UserName;
                tunnel.Terminal.PrivateKeyData = server.UserKey;
                tunnel.Terminal.AlwaysAcceptFingerprint = true;
                tunnel.Terminal.PortForwards = new[] { new PortForward("127.0.0.1", forwarded, "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, PortForwardMode.Local, "telnet") };
                var entry = new Connection { Name = "Switch behind the bastion", ConnectionType = ConnectionType.Telnet };
                entry.Terminal.Host = "127.0.0.1";
                entry.Terminal.HostPort = forwarded;
                entry.VPN.Mode = VPNMode.LaunchApplication;
                entry.VPN.Application = VPNApplication.ExistingSSH;
                entry.VPN.ExistingSessionID = tunnel.ID.ToString();
                var window = this.home.Start(tunnel, entry);
                window.SelectConnection(entry);

                ActionTests.RunInMainLoop(() => ModalAnswer.Field<Gtk.MenuItem>(new SessionMenu(window), "mnuOpenConnection").Activate());

                Assert.True(ConnectionManager.CanFocusConnection(tunnel));
                Assert.True(ConnectionManager.CanFocusConnection(entry));
                Assert.True(Pump(() => listener.Pending()));
                ActionTests.RunInMainLoop(() => { ConnectionManager.CloseConnection(entry); ConnectionManager.CloseConnection(tunnel); });
                listener.Stop();
                window.Destroy();
            }
        }

        [Fact]
        public void ATelnetSessionShowsWhatTheHostSendsAndSendsWhatIsTyped()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var received = new StringBuilder();
            var serving = new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var greeting = Encoding.ASCII.GetBytes("Welcome to the switch\r\n");
                    stream.Write(greeting, 0, greeting.Length);
                    var line = new StreamReader(stream, Encoding.ASCII).ReadLine();
                    lock (received)
                    {
                        received.Append(line);
                    }
                }
            }) { IsBackground = true };
            serving.Start();
            var entry = new Connection { Name = "Switch", ConnectionType = ConnectionType.Telnet };
            entry.Terminal.Host = "127.0.0.1";
            entry.Terminal.HostPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            var window = this.home.Start(entry);

            var view = Open(window, entry);
            Assert.True(Pump(() => Text(view).Contains("Welcome to the switch")), Text(view));
            ((IDaldevelTerminalView)view).Terminal.TerminalControl.Send("show version\r");

            Assert.True(Pump(() => { lock (received) { return received.ToString() == "show version"; } }));
            Close(window, entry);
            listener.Stop();
            window.Destroy();
        }

        [Fact]
        public void AMacroSessionToolTypesItsTextIntoTheSessionItRunsOn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string received = null;
            new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    received = new StreamReader(client.GetStream(), Encoding.ASCII).ReadLine();
                }
            }) { IsBackground = true }.Start();
            var entry = new Connection { Name = "Switch", ConnectionType = ConnectionType.Telnet };
            entry.Terminal.Host = "127.0.0.1";
            entry.Terminal.HostPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            var macro = new Connection { Name = "Show clock", ConnectionType = ConnectionType.Tools, ConnectionSubType = "Macro" };
            macro.Events.AfterConnectionTypingMacro = "show clock{ENTER}";
            var window = this.home.Start(entry, macro);
            var view = Open(window, entry);
            Assert.True(Pump(() => ((IDaldevelTerminalView)view).Terminal.TerminalControl.IsSessionConnected));

            ActionTests.RunInMainLoop(() => UIService.Service.ExecuteMacroScript(entry, macro, ExecuteMacroScriptMode.Default));

            Assert.True(Pump(() => received == "show clock"), received);
            Close(window, entry);
            listener.Stop();
            window.Destroy();
        }

        [Fact]
        public void AnRdpSessionConnectsToItsHostInItsTabAndClosesFromTheMenu()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var entry = new Connection { Name = "Terminal server", ConnectionType = ConnectionType.RDPConfigured, Host = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port };
            var window = this.home.Start(entry);

            Open(window, entry);

            Assert.True(Pump(() => listener.Pending()));
            Close(window, entry);
            listener.Stop();
            window.Destroy();
        }

        [Fact]
        public void TheOpenCommentIsAskedRefusedWhileEmptyAndKeptInTheDataSourcesConnectionLog()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var entry = new Connection { Name = "Payroll server", ConnectionType = ConnectionType.RDPConfigured, Host = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port };
            entry.Events.OpenCommentPrompt = true;
            entry.Events.OpenCommentIsRequired = true;
            var window = this.home.Start(entry);
            var refused = false;

            Open(window, entry, prompt =>
            {
                var ok = ModalAnswer.Field<Gtk.Button>(prompt, "butOk");
                prompt.Comment = string.Empty;
                refused = !ok.Sensitive;
                prompt.Comment = "Monthly patching";
                ok.Click();
            });
            Close(window, entry);

            Assert.True(refused);
            var log = Assert.Single(ConnectionManager.DataSource.Log.GetLog(new LogFilter { ConnectionID = entry.ID }));
            Assert.Equal("Monthly patching", log.Message);
            Assert.NotNull(log.EndDateTime);
            listener.Stop();
            window.Destroy();
        }

        [Fact]
        public void TheReportChosenInReportsOpensInItsViewerInATab()
        {
            var window = this.home.Start();

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<ReportListWindow>(
                list =>
                {
                    var reports = ModalAnswer.Field<Gtk.TreeView>(list, "tvReports");
                    reports.Model.Foreach((model, path, iter) => model.GetValue(iter, 2) is VPNEntryUsageReportDescriptor && EntryKindTests.Select(reports, iter));
                    ModalAnswer.Field<Gtk.Button>(list, "btnOk").Click();
                },
                () => ActionStateManager.ReportsState.Command(window)));

            var viewer = Assert.IsType<EmbeddedReportViewerView>(window.SessionTabs.GetNthPage(window.SessionTabs.CurrentPage));
            Assert.IsType<VPNEntryUsageReportDescriptor>(viewer.ReportDescriptor);
            window.Destroy();
        }

        [Fact]
        public void OpenWithTemplateOpensTheEntryWithTheTemplateChosenFromTheDataSource()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var entry = new Connection { Name = "Terminal server", ConnectionType = ConnectionType.RDPConfigured, Host = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port };
            var template = new Connection { Name = "Low bandwidth", ConnectionType = ConnectionType.RDPConfigured, SharedTemplate = true };
            var window = this.home.Start(entry, template);
            window.SelectConnection(entry);

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<SelectTemplateWindow>(
                select =>
                {
                    Assert.False(ModalAnswer.Field<Gtk.Button>(select, "butBlankTemplate").Visible);
                    ModalAnswer.Field<TemplatesView>(select, "templatesView").SelectedTemplatesID = new[] { template.ID };
                    ModalAnswer.Field<Gtk.Button>(select, "butOk").Click();
                },
                () => ActionStateManager.OpenFromTemplateState.Command(window)));

            var view = Assert.IsAssignableFrom<IEmbeddedView>(window.SessionTabs.GetNthPage(window.SessionTabs.CurrentPage));
            Assert.Equal("Terminal server", view.Connection.Name);
            Assert.NotEqual(entry.ID, view.Connection.ID);
            Assert.True(Pump(() => listener.Pending()));
            ActionTests.RunInMainLoop(() => EmbeddedViewManager.Close(view));
            listener.Stop();
            window.Destroy();
        }

        /// <summary>
        /// Open Session of the session menu on the selected entry, the open comment answered when it is asked: its view is the
        /// current tab, beside the dashboard.
        /// </summary>
        private static IEmbeddedView Open(MainWindow window, Connection entry, Action<ConnectionLogOpenConnectionCommentWindow> comment = null)
        {
            window.SelectConnection(entry);
            Action open = () => ModalAnswer.Field<Gtk.MenuItem>(new SessionMenu(window), "mnuOpenConnection").Activate();
            ActionTests.RunInMainLoop(() => ModalAnswer.Answering(comment ?? (prompt => prompt.Respond(Gtk.ResponseType.Cancel)), open));

            var view = EmbeddedViewManager.GetEmbeddedView(entry);
            Assert.NotNull(view);
            Assert.Equal(2, window.SessionTabs.NPages);
            Assert.Same(view, window.SessionTabs.GetNthPage(window.SessionTabs.CurrentPage));
            Assert.True(ConnectionManager.CanFocusConnection(entry));
            return view;
        }

        /// <summary>
        /// Close Session of the session menu: the view and its tab are gone, the entry is no longer opened.
        /// </summary>
        private static void Close(MainWindow window, Connection entry)
        {
            window.SelectConnection(entry);
            ActionTests.RunInMainLoop(() => EntryKindTests.SessionMenuItem(window, "Close").Activate());

            Assert.Null(EmbeddedViewManager.GetEmbeddedView(entry));
            Assert.Equal(1, window.SessionTabs.NPages);
            Assert.False(ConnectionManager.CanFocusConnection(entry));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Text(IEmbeddedView view)
        {
            return ((IDaldevelTerminalView)view).Terminal.TerminalControl.Text;
        }

        /// <summary>
        /// Runs the GTK main loop until the condition holds, for ten seconds at most (the synchronization context is kept, as
        /// in ActionTests.RunInMainLoop).
        /// </summary>
        private static bool Pump(Func<bool> condition)
        {
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            var watch = Stopwatch.StartNew();
            try
            {
                while (!condition())
                {
                    if (watch.ElapsedMilliseconds > 10000)
                    {
                        return false;
                    }

                    while (Gtk.Application.EventsPending())
                    {
                        Gtk.Application.RunIteration(false);
                    }

                    Thread.Sleep(20);
                }

                return true;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// Debian's OpenSSH server on a free local port, with a new host key, letting the current user in with a new key. It is
        /// started through GLib: Mono's own process handling would reap the helper processes that WebKit waits for.
        /// </summary>
        private sealed class SshServer : IDisposable
        {
            private readonly string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "rdm-sshd-" + Guid.NewGuid());

            public SshServer()
            {
                Directory.CreateDirectory(this.folder);
                Directory.CreateDirectory("/run/sshd");
                GLib.Process.SpawnCommandLineSync($"ssh-keygen -q -t ed25519 -N '' -f {this.Path("host")}", out _, out _, out _);
                GLib.Process.SpawnCommandLineSync($"ssh-keygen -q -t ed25519 -N '' -f {this.Path("user")}", out _, out _, out _);
                File.Copy(this.Path("user.pub"), this.Path("authorized_keys"));
                this.Port = FreePort();
                File.WriteAllText(this.Path("sshd_config"), $"ListenAddress 127.0.0.1\nHostKey {this.Path("host")}\nAuthorizedKeysFile {this.Path("authorized_keys")}\nPermitRootLogin prohibit-password\nUsePAM no\nStrictModes no\nPidFile {this.Path("sshd.pid")}\n");
                GLib.Process.SpawnCommandLineAsync($"/usr/sbin/sshd -D -E {this.Path("sshd.log")} -f {this.Path("sshd_config")} -p {this.Port}");
                Assert.True(Pump(() => this.Log.Contains("Server listening")), this.Log);
            }

            public string Log => File.Exists(this.Path("sshd.log")) ? File.ReadAllText(this.Path("sshd.log")) : string.Empty;

            public int Port { get; }

            public string UserKey => File.ReadAllText(this.Path("user"));

            public void Dispose()
            {
                if (File.Exists(this.Path("sshd.pid")))
                {
                    kill(int.Parse(File.ReadAllText(this.Path("sshd.pid")).Trim()), 15);
                }

                Directory.Delete(this.folder, true);
            }

            [System.Runtime.InteropServices.DllImport("libc")]
            private static extern int kill(int pid, int signal);

            private string Path(string name)
            {
                return System.IO.Path.Combine(this.folder, name);
            }
        }
    }
}

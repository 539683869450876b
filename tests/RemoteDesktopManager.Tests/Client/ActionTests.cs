using System;
using System.IO;
using System.Reflection;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// The actions of the main window's menu: their enabled state follows the selection; delete, run from the GTK main
    /// loop as a click runs it and confirmed, takes the entry out of the data source.
    /// </summary>
    [Collection("Gtk")]
    public class ActionTests
    {
        [Fact]
        public void EditAndDeleteAreEnabledOnlyWhileAnEntryIsSelected()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-actions-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            try
            {
                var entry = new Connection { Name = "Build server", Group = "Servers", Host = "build01", ConnectionType = ConnectionType.SSHShell };
                new SQLiteConnectionDataSource { Database = Path.Combine(home, "data", "RemoteDesktopManager", "Connections.db") }.SaveConnection(entry);
                var window = global::Client.Program.Start();
                var edit = Menu(window, "mnuEdit");
                var delete = Menu(window, "mnuDelete");

                Assert.False(edit.Sensitive);
                Assert.False(delete.Sensitive);
                window.SelectConnection(entry);

                Assert.True(edit.Sensitive);
                Assert.True(delete.Sensitive);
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

        [Fact]
        public void DeleteFromTheMenuTakesTheSelectedEntryOutOfTheDataSourceOnceConfirmed()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-actions-" + Guid.NewGuid());
            var database = Path.Combine(home, "data", "RemoteDesktopManager", "Connections.db");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            try
            {
                var entry = new Connection { Name = "Old server", Group = "Servers", Host = "old01", ConnectionType = ConnectionType.SSHShell };
                var kept = new Connection { Name = "New server", Group = "Servers", Host = "new01", ConnectionType = ConnectionType.SSHShell };
                new SQLiteConnectionDataSource { Database = database }.SaveConnection(entry);
                new SQLiteConnectionDataSource { Database = database }.SaveConnection(kept);
                var window = global::Client.Program.Start();
                window.SelectConnection(entry);

                GLib.Idle.Add(() =>
                {
                    ModalAnswer.Answering<Gtk.MessageDialog>(dialog => dialog.Respond(Gtk.ResponseType.Yes), () => Menu(window, "mnuDelete").Activate());
                    Gtk.Application.Quit();
                    return false;
                });
                GLib.Timeout.Add(20000, () =>
                {
                    Gtk.Application.Quit();
                    return false;
                });
                Gtk.Application.Run();

                var left = Assert.Single(new SQLiteConnectionDataSource { Database = database }.GetConnections());
                Assert.Equal(kept.ID, left.ID);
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

        private static Gtk.MenuItem Menu(MainWindow window, string name)
        {
            return (Gtk.MenuItem)typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }
    }
}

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
    /// The actions of the main window's menu. Add entry, edit and delete each stop on a modal dialog (the add window, the
    /// entry's editor, the confirmation of the delete) and rename is not on that menu, so only their enabled state is tested.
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

        private static Gtk.MenuItem Menu(MainWindow window, string name)
        {
            return (Gtk.MenuItem)typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
        }
    }
}

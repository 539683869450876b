using System;
using System.Linq;
using Client.Menus;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// The actions of the main window's menus, run from the GTK main loop as a click runs them, their windows answered: their
    /// enabled state follows the selection; add, edit, rename and delete are carried out on the data source.
    /// </summary>
    [Collection("Gtk")]
    public class ActionTests : IDisposable
    {
        private readonly ProgramHome home = new ProgramHome();

        public void Dispose()
        {
            this.home.Dispose();
        }

        [Fact]
        public void EditAndDeleteAreEnabledOnlyWhileAnEntryIsSelected()
        {
            var entry = Server("Build server");
            var window = this.home.Start(entry);
            var edit = Menu(window, "mnuEdit");
            var delete = Menu(window, "mnuDelete");

            Assert.False(edit.Sensitive);
            Assert.False(delete.Sensitive);
            window.SelectConnection(entry);

            Assert.True(edit.Sensitive);
            Assert.True(delete.Sensitive);
            window.Destroy();
        }

        [Fact]
        public void DeleteFromTheMenuTakesTheSelectedEntryOutOfTheDataSourceOnceConfirmed()
        {
            var entry = Server("Old server");
            var kept = Server("New server");
            var window = this.home.Start(entry, kept);
            window.SelectConnection(entry);

            RunInMainLoop(() => ModalAnswer.Answering<Gtk.MessageDialog>(dialog => dialog.Respond(Gtk.ResponseType.Yes), () => Menu(window, "mnuDelete").Activate()));

            var left = Assert.Single(this.home.Stored());
            Assert.Equal(kept.ID, left.ID);
            window.Destroy();
        }

        [Fact]
        public void AddCredentialFromTheMenuSavesTheEntryNamedInItsSettingsWindow()
        {
            var window = this.home.Start();

            RunInMainLoop(() => ModalAnswer.Answering<AddConnectionWindow, ConnectionCredentialsSettingsWindow>(
                add => add.Respond(Gtk.ResponseType.Accept),
                settings => Save(settings, "Domain admin"),
                () => Menu(window, "mnuAddCredential").Activate()));

            var added = Assert.Single(this.home.Stored());
            Assert.Equal("Domain admin", added.Name);
            Assert.Equal(ConnectionType.Credential, added.ConnectionType);
            window.Destroy();
        }

        [Fact]
        public void EditFromTheMenuSavesTheChangedSettings()
        {
            var entry = Server("Build server");
            var window = this.home.Start(entry);
            window.SelectConnection(entry);

            RunInMainLoop(() => ModalAnswer.Answering<ConnectionSessionSettingsWindow>(settings => Save(settings, "Build server 2"), () => Menu(window, "mnuEdit").Activate()));

            Assert.Equal("Build server 2", Assert.Single(this.home.Stored()).Name);
            window.Destroy();
        }

        [Fact]
        public void RenameFromTheSessionMenuSavesTheNameTypedInTheTree()
        {
            var entry = Server("Build server");
            var window = this.home.Start(entry);
            window.SelectConnection(entry);

            RunInMainLoop(() => RenameFromTheSessionMenu(window, "Build01"));

            Assert.Equal("Build01", Assert.Single(this.home.Stored()).Name);
            window.Destroy();
        }

        [Fact]
        public void RenamingAFolderMovesTheEntriesAndSubfoldersInIt()
        {
            var folder = new Connection { Name = "Servers", Group = "Servers", ConnectionType = ConnectionType.Group };
            var inside = Server("Build server");
            var below = new Connection { Name = "Old server", Group = "Servers\\Old", Host = "old01", ConnectionType = ConnectionType.SSHShell };
            var window = this.home.Start(folder, inside, below);
            window.SelectGroup("Servers", ConnectionRootType.None);

            RunInMainLoop(() => RenameFromTheSessionMenu(window, "Hosts"));

            var stored = this.home.Stored().ToDictionary(c => c.ID, c => c.Group);
            Assert.Equal("Hosts", stored[folder.ID]);
            Assert.Equal("Hosts", stored[inside.ID]);
            Assert.Equal("Hosts\\Old", stored[below.ID]);
            window.Destroy();
        }

        private static Connection Server(string name)
        {
            return new Connection { Name = name, Group = "Servers", Terminal = { Host = "build01" }, ConnectionType = ConnectionType.SSHShell };
        }

        /// <summary>
        /// Rename of the session menu (a right click on the tree), then the new name typed in the tree's editor and Enter.
        /// </summary>
        private static void RenameFromTheSessionMenu(MainWindow window, string name)
        {
            var menu = new SessionMenu(window);
            ModalAnswer.Field<Gtk.MenuItem>(menu, "mnuRenameConnection").Activate();
            var editor = ModalAnswer.Field<Gtk.TreeView>(window, "tvConnections").Children.OfType<Gtk.Entry>().Single();
            editor.Text = name;
            editor.Activate();
            menu.Destroy();
        }

        internal static void Save(BaseConnectionSettingsWindow settings, string name)
        {
            EntrySettingsWindowTests.NameField(settings).Text = name;
            ((Gtk.Button)settings.DefaultWidget).Click();
        }

        /// <summary>
        /// Runs the action as a click runs it, from the GTK main loop; what it throws, there or in a signal handler, fails the test.
        /// It runs without xunit's synchronization context, as the program does: that context would count a session's
        /// BackgroundWorker as a test still running and end the test on another thread than WebKit's.
        /// </summary>
        internal static void RunInMainLoop(Action action)
        {
            var context = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            Exception error = null;
            GLib.UnhandledExceptionHandler unhandled = args =>
            {
                error = error ?? args.ExceptionObject as Exception;
                args.ExitApplication = false;
            };
            GLib.ExceptionManager.UnhandledException += unhandled;
            var ran = false;
            var idle = GLib.Idle.Add(() =>
            {
                ran = true;
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    error = error ?? exception;
                }

                Gtk.Application.Quit();
                return false;
            });
            var timedOut = false;
            var timeout = GLib.Timeout.Add(20000, () =>
            {
                timedOut = true;
                Gtk.Application.Quit();
                return false;
            });
            Gtk.Application.Run();
            System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            GLib.ExceptionManager.UnhandledException -= unhandled;
            if (!timedOut)
            {
                // Left pending, it would end the main loop of a later test before that test's action ran.
                GLib.Source.Remove(timeout);
            }

            if (!ran)
            {
                GLib.Source.Remove(idle);
                Assert.True(ran, "the main loop was ended before the action ran");
            }

            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        internal static Gtk.MenuItem Menu(MainWindow window, string name)
        {
            return ModalAnswer.Field<Gtk.MenuItem>(window, name);
        }
    }
}

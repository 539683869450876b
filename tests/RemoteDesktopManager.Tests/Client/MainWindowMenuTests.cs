using System;
using System.Linq;
using Client.Windows;
using Client.Windows.Login;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// The started main window's menu bar: an action bound only there opens its window, Exit ends the program, Lock
    /// Application locks until the login unlocks, a view mode shows what it selects; the data source's stored root entry is
    /// the root, not an entry.
    /// </summary>
    [Collection("Gtk")]
    public class MainWindowMenuTests : IDisposable
    {
        private readonly ProgramHome home = new ProgramHome();

        public void Dispose()
        {
            this.home.Dispose();
        }

        [Fact]
        public void OptionsInTheToolsMenuOpensThePreferencesWindow()
        {
            var window = this.home.Start();
            var options = MenuItem(window, "Options");

            Assert.True(options.Visible && options.Sensitive);
            options.Activate();

            var preferences = Gtk.Window.ListToplevels().OfType<PreferencesWindow>().Single(w => w.Visible);
            preferences.Destroy();
            window.Destroy();
        }

        [Fact]
        public void ExitConfirmedEndsTheMainLoop()
        {
            var window = this.home.Start();
            var timedOut = false;
            GLib.Idle.Add(() =>
            {
                ModalAnswer.Answering<Gtk.MessageDialog>(dialog => dialog.Respond(Gtk.ResponseType.Yes), () => MenuItem(window, "Exit").Activate());
                return false;
            });
            var timeout = GLib.Timeout.Add(15000, () =>
            {
                timedOut = true;
                Gtk.Application.Quit();
                return false;
            });

            Gtk.Application.Run();

            Assert.False(timedOut);
            GLib.Source.Remove(timeout);
            window.Destroy();
        }

        [Fact]
        public void ALockedWindowStaysLockedUntilTheLoginWindowUnlocksIt()
        {
            var window = this.home.Start();
            var menuBar = ModalAnswer.Field<Gtk.MenuBar>(window, "mnuMain");

            MenuItem(window, "Lock Application").Activate();
            Assert.False(LockService.Unlock());

            Assert.True(LockService.IsLocked);
            Assert.False(menuBar.Sensitive);
            var login = Gtk.Window.ListToplevels().OfType<ApplicationLoginWindow>().Single(w => w.Visible);
            ModalAnswer.Field<Gtk.Button>(login, "butUnlock").Click();
            Assert.False(LockService.IsLocked);
            Assert.True(menuBar.Sensitive);
            window.Destroy();
        }

        [Fact]
        public void TheFavoritesViewShowsOnlyTheFavoriteEntries()
        {
            var favorite = new Connection { Name = "Build server", Host = "build01", ConnectionType = ConnectionType.SSHShell };
            var window = this.home.Start(favorite, new Connection { Name = "Old server", Host = "old01", ConnectionType = ConnectionType.SSHShell });
            var tree = ModalAnswer.Field<Gtk.TreeView>(window, "tvConnections");
            FavoriteManager.AddToFavorite(favorite, string.Empty);
            try
            {
                MenuItem(window, "Favorites").Activate();

                tree.Model.GetIterFirst(out var rootRow);
                tree.Model.IterChildren(out var row, rootRow);
                Assert.Equal(1, tree.Model.IterNChildren(rootRow));
                Assert.Equal("Build server", tree.Model.GetValue(row, 0));
            }
            finally
            {
                FavoriteManager.RemoveFromFavorite(favorite);
                UIManager.ViewMode = ViewMode.All;
                window.Destroy();
            }
        }

        [Fact]
        public void TheStoredRootEntryIsTheDataSourceRootWithItsDescriptionNotAnEntry()
        {
            var root = Connection.CreateRoot(null);
            root.Description = "Lab vault";
            var window = this.home.Start(root, new Connection { Name = "Build server", Host = "build01", ConnectionType = ConnectionType.SSHShell });

            Assert.Equal("Lab vault", EngineCurrencyManager.DataSourceEngine.RootConnection.Description);
            var tree = ModalAnswer.Field<Gtk.TreeView>(window, "tvConnections");
            tree.Model.GetIterFirst(out var rootRow);
            Assert.Equal(1, tree.Model.IterNChildren(rootRow));
            window.Destroy();
        }

        /// <summary>
        /// The item of the main window's menu bar that has this label, in any menu or submenu, as a user finds it.
        /// </summary>
        internal static Gtk.MenuItem MenuItem(MainWindow window, string label)
        {
            return MenuItem(ModalAnswer.Field<Gtk.MenuBar>(window, "mnuMain"), label);
        }

        /// <summary>
        /// The item of the menu (a menu bar, a session menu) that has this label, in it or in one of its submenus.
        /// </summary>
        internal static Gtk.MenuItem MenuItem(Gtk.MenuShell shell, string label)
        {
            foreach (var item in shell.Children.OfType<Gtk.MenuItem>())
            {
                var found = item.Label == label ? item : item.Submenu is Gtk.Menu menu ? MenuItem(menu, label) : null;
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}

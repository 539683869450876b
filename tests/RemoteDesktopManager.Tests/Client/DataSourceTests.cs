using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Windows;
using Client.Views.DataSourceSettings.PasswordManagementDataSourceSettings;
using Client.Windows.ConnectionSettings;
using Client.Windows.DataSource;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// The data sources of the started program: one added in the data sources window and chosen opens in the main window and
    /// at the next start; a rule saved in the data source settings applies; changes made offline reach the data source online.
    /// </summary>
    [Collection("Gtk")]
    public class DataSourceTests : IDisposable
    {
        private readonly ProgramHome home = new ProgramHome();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-sources-" + Guid.NewGuid());

        public void Dispose()
        {
            this.home.Dispose();
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void ASecondSQLiteDataSourceAddedInTheWindowAndChosenShowsItsEntriesInTheMainWindow()
        {
            var database = Path.Combine(this.folder, "Other.db");
            new SQLiteConnectionDataSource { Database = database }.SaveConnection(Server("Other server"));
            var window = this.home.Start(Server("Local server"));

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<DataSourceOptionsWindow, DataSourceEditWindow>(
                list => GLib.Idle.Add(() =>
                {
                    ModalAnswer.Call(list, "OnButAddClicked");
                    list.Respond(Gtk.ResponseType.Accept);
                    return false;
                }),
                edit =>
                {
                    ModalAnswer.Field<Gtk.Entry>(edit.View, "txtName").Text = "Other";
                    ModalAnswer.Field<Gtk.Entry>(edit.View, "txtDatabase").Text = database;
                    ModalAnswer.Call(edit, "OnButOkClicked");
                },
                () => ActionStateManager.DataSourcesState.Command(window)));

            Assert.StartsWith("Other - ", window.Title);
            Assert.Equal(new[] { "Other server" }, EngineNames());
            window.Destroy();
            UIManager.FrmMain = null;
            var restarted = global::Client.Program.Start();
            Assert.StartsWith("Other - ", restarted.Title);
            restarted.Destroy();
        }

        [Fact]
        public void AForbiddenPasswordSavedInTheDataSourceSettingsKeepsAnEntryWithItFromBeingSaved()
        {
            var entry = new Connection { Name = "Build server", Group = "Servers", Host = "build01", ConnectionType = ConnectionType.SSHShell };
            entry.Terminal.Password = "Summer2024";
            var window = this.home.Start(entry);

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<DataSourceSettingsWindow>(
                settings =>
                {
                    var page = ModalAnswer.Field<System.Collections.Generic.List<global::Client.Interfaces.ISettingPage>>(settings, "pages").OfType<ForbiddenPasswordsDataSourceSettingsView>().Single();
                    ModalAnswer.Field<Gtk.TextView>(page, "txtForbiddenPasswords").Buffer.Text = "summer2024";
                    settings.Respond(Gtk.ResponseType.Ok);
                },
                () => ActionStateManager.DatabaseSettingsState.Command(window)));
            window.SelectConnection(entry);
            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<BaseConnectionSettingsWindow>(
                edit => GLib.Idle.Add(() =>
                {
                    EntrySettingsWindowTests.NameField(edit).Text = "Renamed";
                    ((Gtk.Button)edit.DefaultWidget).Click();
                    if (edit.Visible)
                    {
                        edit.Respond(Gtk.ResponseType.Cancel);
                    }

                    return false;
                }),
                () => ActionStateManager.EditConnectionState.Command(window)));

            Assert.Equal(new[] { "summer2024" }, new SQLiteConnectionDataSource { Database = ((SQLiteConnectionDataSource)DataSourceManager.DataSource).Database }.GetDataSourceSettings().ForbiddenPasswords);
            Assert.Equal("Build server", Assert.Single(this.home.Stored()).Name);
            window.Destroy();
        }

        // The Daldevel Server data source (its stand-in server) keeps a cache: offline, the change waits in it; Go Online sends it.
        [Fact]
        public void AnEntryChangedOfflineIsSavedInTheDataSourceOnGoingOnline()
        {
            var window = this.home.Start();
            var server = new StandInServer("server", DaldevelServerTests.Data(Server("Build server")));
            try
            {
                var dataSource = new RDMSConnectionDataSource { Name = "Team server", Server = server.Url, UserName = "admin", Password = "Adm1n-pass" };
                OptionManager.OptionSensitive.AddDataSource(dataSource);
                ConnectionManager.DataSource = dataSource;
                for (var wait = 0; wait < 50 && (dataSource.OfflineEngine.SecurityInfoObject == null || !dataSource.OfflineEngine.LoadConnectionsFromOfflineFile().Any()); wait++)
                {
                    System.Threading.Thread.Sleep(100);
                }

                ActionTests.RunInMainLoop(() => ShownItem(window, ActionStateManager.GoOfflineState).Activate());
                var cached = EngineCurrencyManager.DataSourceEngine.Connections.Single();
                cached.Name = "Renamed offline";
                ConnectionManager.SaveConnection(dataSource, cached);
                Assert.Equal("Build server", DaldevelServerTests.Stored(server).Single().Name);
                ActionTests.RunInMainLoop(() => ModalAnswer.Answering<SyncOfflineChangesWindow>(changes => ModalAnswer.Call(changes, "OnOk"), () => ShownItem(window, ActionStateManager.GoOnlineState).Activate()));

                Assert.False(OfflineManager.IsOffline);
                var synced = DaldevelServerTests.Stored(server).Single();
                Assert.Equal("Renamed offline", synced.Name);
                Assert.Equal(OfflineAction.NA, synced.OfflineAction);
            }
            finally
            {
                window.Destroy();
                server.Dispose();
            }
        }

        /// <summary>
        /// The main window's menu item of the action, as the menu shows it when opened.
        /// </summary>
        private static Gtk.MenuItem ShownItem(MainWindow window, global::Client.Views.Controls.ActionState state)
        {
            ModalAnswer.Call(window, "OnMenuOpened");
            var item = (Gtk.MenuItem)(Gtk.Widget)ModalAnswer.Field<System.Collections.Generic.List<global::Client.Views.Controls.ActionButton>>(window, "actionButtons").Single(b => b.ActionState == state);
            Assert.True(item.Visible);
            return item;
        }

        private static string[] EngineNames()
        {
            return EngineCurrencyManager.DataSourceEngine.Connections.Select(c => c.Name).ToArray();
        }

        private static Connection Server(string name)
        {
            return new Connection { Name = name, Host = "host", ConnectionType = ConnectionType.RDPConfigured };
        }
    }
}

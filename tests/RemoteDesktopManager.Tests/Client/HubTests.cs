using System;
using System.Linq;
using Client.Views.Management.User;
using Client.Windows;
using Client.Windows.DataSource;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;
using static RemoteDesktopManager.Tests.Client.ModalAnswer;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// A Hub data source opened in the started program against the Hub and sign-in stand-in (stubs/DaldevelHubServer): the
    /// sign-in runs through xdg-open, whose browser (BROWSER) follows the stand-in's answer back to the program.
    /// </summary>
    [Collection("Gtk")]
    public class HubTests : IDisposable
    {
        private readonly ProgramHome home = new ProgramHome();
        private readonly StandInServer server = StandInServer.Hub();

        public HubTests()
        {
            Environment.SetEnvironmentVariable("BROWSER", "curl -sL -o /dev/null");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("BROWSER", null);
            this.home.Dispose();
            this.server.Dispose();
        }

        // Added from the Data Sources window, the Hub signs its administrator in; the entry is kept on the Hub encrypted with the
        // Hub key and its password with the entry's own key; opened again (signing in with the device key this time) the entry
        // comes back and View Password's credentials give its password; the users window's list shows the Hub's users.
        [Fact]
        public void AnEntryAddedToTheHubIsKeptEncryptedAndReadBackAndTheUsersAreListed()
        {
            var window = this.home.Start();
            OptionService.Options.CloudAuthority = this.server.Url;
            ActionTests.RunInMainLoop(() => Answering<DataSourceOptionsWindow, DataSourceEditWindow>(
                list => GLib.Idle.Add(() =>
                {
                    var kinds = Field<Gtk.ComboBoxText>(list, "cbType");
                    kinds.Model.Foreach((model, path, iter) =>
                    {
                        if ((string)model.GetValue(iter, 0) != "Daldevel Hub Business")
                        {
                            return false;
                        }

                        kinds.Active = path.Indices[0];
                        return true;
                    });
                    Call(list, "OnButAddClicked");
                    list.Respond(Gtk.ResponseType.Accept);
                    return false;
                }),
                edit =>
                {
                    Field<Gtk.Entry>(edit.View, "txtName").Text = "Team Hub";
                    Field<Gtk.Entry>(edit.View, "txtHost").Text = this.server.Url;
                    Call(edit, "OnButOkClicked");
                },
                () => ActionStateManager.DataSourcesState.Command(window)));
            Assert.IsType<HubConnectionDataSource>(ConnectionManager.DataSource);
            Assert.True(ConnectionManager.DataSource.IsLogged);
            Assert.True(SecurityManager.IsAdministrator);

            var entry = ConnectionManager.CreateNewConnection(string.Empty, "Domain admin", ConnectionType.Credential);
            entry.Credentials.Password = "S3cret-pass";
            ActionTests.RunInMainLoop(() => ActionManager.AddConnection(entry, true, false, false));

            var stored = this.server.Data["entries"].Children<Newtonsoft.Json.Linq.JProperty>().SelectMany(vault => vault.Value.Children<Newtonsoft.Json.Linq.JProperty>()).Select(e => e.Value).Single(e => (string)e["Metadata"]["Name"] == "Domain admin");
            Assert.DoesNotContain("S3cret-pass", (string)stored["Data"]);
            var reopened = ConnectionManager.DataSource.Clone();
            ConnectionManager.DataSource.Logoff();
            ActionTests.RunInMainLoop(() => ConnectionManager.DataSource = reopened);
            Assert.True(reopened.IsLogged);
            var readBack = EngineCurrencyManager.DataSourceEngine.Connections.Single(c => c.ID == (Guid)stored["Id"] && c.Name == "Domain admin");
            Assert.Equal("S3cret-pass", readBack.ExtractCredentials(true, true).Password);

            var view = new UsersView(new CurrentDataSourceSecurityManager());
            Assert.Equal(2, Field<Gtk.ListStore>(view, "storeUsers").IterNChildren());
            view.Destroy();
            window.Destroy();
        }
    }
}

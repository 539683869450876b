using System;
using System.Linq;
using Client.Views.Controls;
using Client.Views.Management;
using Client.Views.Management.License;
using Client.Views.Management.Role;
using Client.Views.Management.User;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.Login;
using Client.Windows.Management;
using Client.Windows.Management.Role;
using Client.Windows.Management.User;
using Client.Windows.RDMS;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json.Linq;
using Xunit;
using static RemoteDesktopManager.Tests.Client.ModalAnswer;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// A Daldevel Server data source opened in the started program against the stand-in server (stubs/DaldevelServers).
    /// </summary>
    [Collection("Gtk")]
    public class DaldevelServerTests : IDisposable
    {
        private static readonly string Repository = Guid.Empty.ToString();

        private readonly ProgramHome home = new ProgramHome();
        private StandInServer server;

        public void Dispose()
        {
            this.home.Dispose();
            this.server?.Dispose();
        }

        [Fact]
        public void AnEntryAddedFromTheMenuIsSavedOnTheServerAndShownWhenTheDataSourceIsOpenedAgain()
        {
            var window = this.Open("admin", "Adm1n-pass");

            ActionTests.RunInMainLoop(() => Answering<AddConnectionWindow, ConnectionCredentialsSettingsWindow>(
                add => add.Respond(Gtk.ResponseType.Accept),
                settings => ActionTests.Save(settings, "Domain admin"),
                () => ActionTests.Menu(window, "mnuAddCredential").Activate()));

            var stored = SerializationManager.LoadObjectFromString<Connection>((string)Assert.Single(this.server.Data["entries"][Repository].Values()));
            Assert.Equal("Domain admin", stored.Name);
            ConnectionManager.DataSource = new RDMSConnectionDataSource { Name = "Team server", Server = this.server.Url, UserName = "admin", Password = "Adm1n-pass" };
            Assert.Contains(EngineCurrencyManager.DataSourceEngine.Connections, c => c.ID == stored.ID && c.Name == "Domain admin");
            window.Destroy();
        }

        // The server asks jdoe for the code it "mails" (its outbox); a wrong code is asked for again, the right one signs in.
        [Fact]
        public void TheSignInWaitsForTheTwoFactorCodeThatTheServerSent()
        {
            this.server = new StandInServer("server", Data());
            this.home.Start().Destroy();
            var dataSource = new RDMSConnectionDataSource { Server = this.server.Url, UserName = "jdoe", Password = "Jd0e-pass" };
            string code = null;

            Answering<RDMS2FAWindow, RDMS2FAWindow>(
                wrong =>
                {
                    code = (string)this.server.Data["outbox"].Last["Code"];
                    wrong.ValidationCode = code == "000000" ? "111111" : "000000";
                    Call(wrong, "OnOk");
                },
                right =>
                {
                    right.ValidationCode = code;
                    Call(right, "OnOk");
                },
                dataSource.Login);

            Assert.True(dataSource.IsLogged);
            Assert.Equal("jdoe", dataSource.Security.GetUser().UserSecurity.Name);
        }

        [Fact]
        public void AWrongPasswordLeavesTheDataSourceSignedOutWithoutEntries()
        {
            MainWindow window = null;
            Answering<Gtk.MessageDialog>(message => message.Respond(Gtk.ResponseType.Ok), () => window = this.Open("admin", "wrong", new Connection { Name = "Build server" }));

            Assert.False(ConnectionManager.DataSource.IsLogged);
            Assert.Empty(EngineCurrencyManager.DataSourceEngine.Connections);
            window.Destroy();
        }

        [Fact]
        public void AServerThatCantBeReachedIsReportedAndLeavesTheProgramWithoutEntries()
        {
            var window = this.home.Start();
            string message = null;
            Answering<Gtk.MessageDialog>(dialog =>
            {
                message = dialog.Text;
                dialog.Respond(Gtk.ResponseType.Ok);
            }, () => ConnectionManager.DataSource = new RDMSConnectionDataSource { Server = "http://127.0.0.1:1", UserName = "admin", Password = "Adm1n-pass" });

            Assert.False(string.IsNullOrEmpty(message));
            Assert.False(ConnectionManager.DataSource.IsLogged);
            Assert.Empty(EngineCurrencyManager.DataSourceEngine.Connections);
            window.Destroy();
        }

        // A server that can't be reached at sign-in, whose entries were cached: the program offers to go offline and shows them;
        // the user keeps the rights the cache kept (an administrator adds entries offline).
        [Fact]
        public void AServerThatCantBeReachedIsOpenedOfflineFromItsCacheWhenTheUserAgrees()
        {
            var window = this.Open("admin", "Adm1n-pass", new Connection { Name = "Build server" });
            var dataSource = ConnectionManager.DataSource;
            for (var wait = 0; wait < 200 && !dataSource.OfflineEngine.LoadConnectionsFromOfflineFile().Any(); wait++)
            {
                System.Threading.Thread.Sleep(100);
            }

            this.server.Dispose();
            this.server = null;
            dataSource.Logoff();
            Answering<ConnectionErrorDialog>(error => error.Respond(Gtk.ResponseType.Yes), () => ConnectionManager.DataSource = dataSource);

            Assert.True(OfflineManager.IsOffline);
            Assert.Equal("Build server", EngineCurrencyManager.DataSourceEngine.Connections.Single().Name);
            Assert.True(RootConnectionManager.CanAddInRoot);
            window.Destroy();
        }

        // The users page of the window is for a registered Enterprise edition (none here): Users opens the window without it
        // (with the licences page only);
        // the users view itself lists the server's users and adds one there.
        [Fact]
        public void UsersOpensTheSecurityWindowWithoutItsEnterprisePageAndTheUsersViewAddsAUserOnTheServer()
        {
            var window = this.Open("admin", "Adm1n-pass");
            Assert.True(SecurityManager.HasSecurityManagement());
            Gtk.Widget[] pages = null;
            Answering<UserAndSecurityManagementWindow>(security =>
            {
                pages = Field<Gtk.Stack>(security, "stack").Children;
                security.Respond(Gtk.ResponseType.Cancel);
            }, ActionManager.UsersManagement);
            Assert.IsType<LicensesView>(Assert.Single(pages));

            var view = new UsersView(new CurrentDataSourceSecurityManager());
            Assert.Equal(2, Field<Gtk.ListStore>(view, "storeUsers").IterNChildren());
            Answering<UserInfoWindow>(user =>
            {
                var general = Field<UserGeneralSettingsView>(user, "userGeneralSettingsView");
                Field<Gtk.Entry>(general, "txtUserName").Text = "jsmith";
                Field<PasswordEntry>(general, "txtPassword").Password = "Secret-123";
                Call(user, "OnOk");
            }, () => Field<Gtk.Button>(view, "butAddUser").Click());

            Assert.Contains(this.server.Data["users"], u => (string)u["Name"] == "jsmith" && (string)u["Password"] == "Secret-123");
            Assert.Equal(3, Field<Gtk.ListStore>(view, "storeUsers").IterNChildren());
            view.Destroy();
            window.Destroy();
        }

        // Licenses (the server's administrator) opens the window on its licences page, which no edition check gates: a licence
        // added there is kept in the server's data source settings.
        [Fact]
        public void LicensesAddsALicenceThatTheServerKeepsInItsDataSourceSettings()
        {
            var window = this.Open("admin", "Adm1n-pass");
            Answering<UserAndSecurityManagementWindow, LicenseWindow>(
                security => GLib.Idle.Add(() =>
                {
                    Call(Assert.IsType<LicensesView>(Assert.Single(Field<Gtk.Stack>(security, "stack").Children)), "OnAddLicense");
                    security.Respond(Gtk.ResponseType.Cancel);
                    return false;
                }),
                license =>
                {
                    Field<Gtk.Entry>(Field<LicenseGeneralSettingsView>(license, "licenseGeneralSettingsView"), "txtSerial").Text = "RDM-TEAM-0042";
                    Call(license, "OnOk");
                },
                () => ActionStateManager.LicensesState.Command(window));

            var kept = new RDMSConnectionDataSource { Server = this.server.Url, UserName = "admin", Password = "Adm1n-pass" }.GetDataSourceSettings();
            Assert.Equal("RDM-TEAM-0042", Assert.Single(kept.Licenses).Serial);
            window.Destroy();
        }

        // The user groups page is behind the Enterprise check too; its view adds a role on the server.
        [Fact]
        public void TheUserGroupsViewAddsARoleOnTheServer()
        {
            var window = this.Open("admin", "Adm1n-pass");
            var view = new UserGroupsView(new CurrentDataSourceSecurityManager());
            Answering<RoleInfoWindow>(role =>
            {
                Field<Gtk.Entry>(Field<RoleGeneralSettingsView>(role, "roleGeneralSettingsView"), "txtName").Text = "Operators";
                Call(role, "OnOk");
            }, () => Call(view, "OnAdd"));

            Assert.Equal("Operators", (string)Assert.Single(this.server.Data["roles"])["Name"]);
            Assert.Equal(1, Field<Gtk.ListStore>(view, "storeUserGroups").IterNChildren());
            view.Destroy();
            window.Destroy();
        }

        // So is the security groups page; its view adds a group on the server, then gives jdoe (an administrator has all rights) the rights on it.
        [Fact]
        public void TheSecurityGroupsViewAddsAGroupAndItsUserRightsOnTheServer()
        {
            var window = this.Open("admin", "Adm1n-pass");
            var view = new SecurityGroupsView(new CurrentDataSourceSecurityManager());
            Answering<SecurityGroupInfoWindow, SecurityGroupInfoAssignWindow>(
                group =>
                {
                    Field<Gtk.Entry>(group, "txtName").Text = "Production";
                    Call(group, "OnOk");
                },
                assign =>
                {
                    Field<Gtk.TreeView>(assign, "tvUsersList").Selection.SelectPath(new Gtk.TreePath("1"));
                    Call(assign, "OnAddRights");
                    Call(assign, "OnOk");
                },
                () => Call(view, "OnAdd"));

            var stored = Assert.Single(this.server.Data["groups"]);
            Assert.Equal("Production", (string)stored["Name"]);
            Assert.True((bool)Assert.Single(stored["Assignments"])["Edit"]);
            view.Destroy();
            window.Destroy();
        }

        // A user of several repositories, none of which is the one kept, is asked for one at sign-in; the one chosen is kept in
        // the options for the next start.
        [Fact]
        public void TheRepositoryChosenAtSignInIsKeptForTheNextStart()
        {
            var team = Guid.NewGuid().ToString();
            var data = Data();
            ((JArray)data["repositories"]).Add(new JObject { ["ID"] = team, ["Name"] = "Team" });
            this.server = new StandInServer("server", data);
            var window = this.home.Start();
            var dataSource = new RDMSConnectionDataSource { Name = "Team server", Server = this.server.Url, UserName = "admin", Password = "Adm1n-pass", RepositoryID = Guid.NewGuid().ToString() };
            OptionManager.OptionSensitive.AddDataSource(dataSource);
            Answering<SelectRepositoryWindow>(select =>
            {
                Field<Gtk.TreeView>(select, "tvRepositories").Selection.SelectPath(new Gtk.TreePath("1"));
                Call(select, "OnOk");
            }, () => ConnectionManager.DataSource = dataSource);
            window.Destroy();

            OptionManager.LoadOptions();
            Assert.Equal(team, OptionManager.OptionSensitive.DataSources.OfType<RDMSConnectionDataSource>().Single().RepositoryID);
        }

        // The old password is checked by the server; the new one is the one it then keeps. OK runs outside the answer, so that
        // the message it shows ("your new password is now active") is answered too.
        [Fact]
        public void ChangePasswordChangesTheSignedInUsersPasswordOnTheServer()
        {
            var window = this.Open("admin", "Adm1n-pass");
            Answering<ChangePasswordWindow>(change =>
            {
                Field<PasswordEntry>(change, "txtOldPassword").Password = "Adm1n-pass";
                Field<PasswordEntry>(change, "txtNewPassword").Password = Field<PasswordEntry>(change, "txtConfirmPassword").Password = "N3w-Adm1n-pass";
                GLib.Idle.Add(() =>
                {
                    Call(change, "OnOk");
                    return false;
                });
            }, ActionManager.ChangePassword);

            Assert.Equal("N3w-Adm1n-pass", (string)this.server.Data["users"].First(u => (string)u["Name"] == "admin")["Password"]);
            window.Destroy();
        }

        /// <summary>
        /// The entries that the stand-in server keeps in its repository.
        /// </summary>
        internal static Connection[] Stored(StandInServer server)
        {
            return server.Data["entries"][Repository].Values().Select(e => SerializationManager.LoadObjectFromString<Connection>((string)e)).ToArray();
        }

        internal static JObject Data(params Connection[] entries)
        {
            return new JObject
            {
                ["users"] = new JArray(
                    new JObject { ["ID"] = Guid.NewGuid().ToString(), ["Name"] = "admin", ["Password"] = "Adm1n-pass", ["IsAdministrator"] = true },
                    new JObject { ["ID"] = Guid.NewGuid().ToString(), ["Name"] = "jdoe", ["Password"] = "Jd0e-pass", ["IsAdministrator"] = false, ["TwoFactor"] = "EMail" }),
                ["repositories"] = new JArray(new JObject { ["ID"] = Repository, ["Name"] = "Default" }),
                ["entries"] = new JObject { [Repository] = new JObject(entries.Select(e => new JProperty(e.ID.ToString(), SerializationManager.SaveObjectToString(e)))) }
            };
        }

        /// <summary>
        /// The started program switched to a Daldevel Server data source over the stand-in holding the entries.
        /// </summary>
        private MainWindow Open(string userName, string password, params Connection[] entries)
        {
            this.server = new StandInServer("server", Data(entries));
            var window = this.home.Start();
            ConnectionManager.DataSource = new RDMSConnectionDataSource { Name = "Team server", Server = this.server.Url, UserName = userName, Password = password };
            return window;
        }
    }
}

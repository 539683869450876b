using System;
using System.Linq;
using Client.Menus;
using Client.Views.Connections;
using Client.Views.Connections.ConnectionSettings;
using Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;
using Client.Views.Connections.CredentialSettings;
using Client.Views.Connections.DataEntrySettings;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Xunit;
using static RemoteDesktopManager.Tests.Client.ModalAnswer;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// Entries of each kind added from the main window's Edit menu: the kind chosen in the Add window, its own page filled in
    /// the settings window the program opens, the fields saved in the data source; the refactorings and View OTP of the session menu.
    /// </summary>
    [Collection("Gtk")]
    public class EntryKindTests : IDisposable
    {
        private readonly ProgramHome home = new ProgramHome();

        public void Dispose()
        {
            this.home.Dispose();
        }

        [Fact]
        public void ATeamPassCredentialKeepsTheFieldsOfItsPage()
        {
            var added = this.Add("mnuAddCredential", "Credential: TeamPass", (TeamPassCredentialSettingsView page) =>
            {
                Field<Gtk.Entry>(page, "txtHost").Text = "http://127.0.0.1:8080";
                Field<PasswordEntry>(page, "txtKey").Password = "API-KEY";
                Field<Gtk.Entry>(page, "txtUsername").Text = "bob";
                Field<Gtk.Entry>(page, "txtAccount").Text = "server-admin";
            });

            Assert.Equal(CredentialResolverConnectionType.TeamPass, added.Credentials.CredentialType);
            Assert.Equal(new[] { "http://127.0.0.1:8080", "API-KEY", "bob", "server-admin" }, new[] { added.Credentials.TeamPassHost, added.Credentials.TeamPassApiKey, added.Credentials.TeamPassUsername, added.Credentials.TeamPassAccount });
        }

        [Fact]
        public void AnSshShellKeepsTheHostUserAndPasswordOfItsGeneralPage()
        {
            var added = this.Add("mnuAddEntry", "SSH Shell", (SshShellConnectionSettingsView page) =>
            {
                var general = Field<BaseSshShellConnectionSettingsView[]>(page, "pages").OfType<SshShellConnectionSettingsGeneralView>().Single();
                Field<Gtk.Entry>(general, "txtHost").Text = "srv01";
                Field<Gtk.Entry>(general, "txtUsername").Text = "alice";
                Field<PasswordEntry>(general, "txtPassword").Password = "s3cret";
            });

            Assert.Equal(ConnectionType.SSHShell, added.ConnectionType);
            Assert.Equal(new[] { "srv01", "alice", "s3cret" }, new[] { added.Terminal.Host, added.Terminal.Username, added.Terminal.Password });
        }

        [Fact]
        public void AnRdpEntryKeepsItsHostPortAndCredentials()
        {
            var added = this.Add("mnuAddEntry", "Remote Desktop (RDP)", (RDPConnectionSettingsView page) =>
            {
                Field<Gtk.Entry>(page, "txtHost").Text = "srv02";
                Field<Gtk.SpinButton>(page, "spnPort").Value = 3390;
                Field<Gtk.Entry>(page, "txtUserName").Text = "admin";
                Field<Gtk.Entry>(page, "txtDomain").Text = "CORP";
                Field<Gtk.Entry>(page, "txtPassword").Text = "pw";
            });

            Assert.Equal(ConnectionType.RDPConfigured, added.ConnectionType);
            Assert.Equal(new[] { "srv02:3390", "admin", "CORP", "pw" }, new[] { added.Host, added.UserName, added.Domain, added.Password });
        }

        [Fact]
        public void ABankDataEntryKeepsItsBankFields()
        {
            var added = this.Add("mnuAddDataEntry", "DataEntry: Bank", (BankDataEntrySettingsView page) =>
            {
                Field<Gtk.Entry>(page, "txtBankName").Text = "First Bank";
                Field<Gtk.Entry>(page, "txtAccountNumber").Text = "12-345";
            });

            Assert.Equal(DataEntryConnectionType.Bank, added.DataEntry.CommonConnectionType());
            Assert.Equal(new[] { "First Bank", "12-345" }, new[] { added.DataEntry.BankName, added.DataEntry.BankAccountNumber });
        }

        [Fact]
        public void NewPersonalCredentialsOfTheKindChosenWithChangeTypeAreKeptOfThatKind()
        {
            var window = this.home.Start();
            var offered = false;

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<ConnectionCredentialsSettingsWindow, TypeDescriptorSelectionWindow>(settings => GLib.Idle.Add(() =>
            {
                offered = Field<Gtk.Button>(settings, "butChangeType").Visible;
                Field<Gtk.Button>(settings, "butChangeType").Click();
                var keeper = Page<KeeperCredentialSettingsView>(settings);
                Field<Gtk.Entry>(keeper, "txtUsername").Text = "me@example.org";
                Field<Gtk.Entry>(keeper, "txtAccountID").Text = "record-1";
                ((Gtk.Button)settings.DefaultWidget).Click();
                return false;
            }), kinds =>
            {
                var list = ModalAnswer.Field<Gtk.TreeView>(kinds, "tvDescriptors");
                list.Model.Foreach((model, path, iter) => (string)model.GetValue(iter, 0) == "Keeper" && Select(list, iter));
                kinds.Respond(Gtk.ResponseType.Ok);
            }, () => MainWindowMenuTests.MenuItem(window, "My Personal Credentials").Activate()));

            var personal = (Connection)Daldevel.RemoteDesktopManager.Managers.SerializationManager.LoadObjectFromFile(Daldevel.RemoteDesktopManager.Kernel.TemplateService.PersonalCredentialsFileName, typeof(Connection));
            Assert.True(offered);
            Assert.Equal(CredentialResolverConnectionType.KeeperSdk, personal.Credentials.CredentialType);
            Assert.Equal("record-1", personal.Credentials.KeeperAccountId);
            window.Destroy();
        }

        [Fact]
        public void ExtractCredentialEntryFromTheSessionMenuAddsTheEntryAndLinksTheSession()
        {
            var session = new Connection { Name = "Server", ConnectionType = ConnectionType.RDPConfigured, Host = "srv01", UserName = "admin", Password = "secret" };
            var window = this.home.Start(session);
            window.SelectConnection(session);

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<NewNameWindow>(name =>
            {
                ModalAnswer.Field<Gtk.Entry>(name, "txtName").Text = "Server admin";
                name.Respond(Gtk.ResponseType.Ok);
            }, () => Refactoring(window, nameof(ExtractCredentialEntryRefactoring)).Activate()));

            var stored = this.home.Stored();
            var credential = stored.Single(c => c.ConnectionType == ConnectionType.CredentialEntry);
            Assert.Equal(new[] { "Server admin", "admin", "secret" }, new[] { credential.Name, credential.Credentials.UserName, credential.Credentials.Password });
            Assert.Equal(credential.ID.ToString(), stored.Single(c => c.ID == session.ID).CredentialConnectionID);
            window.Destroy();
        }

        [Fact]
        public void UnparentFromTheSessionMenuTakesTheSubEntryShownUnderItsParentOutOfIt()
        {
            var parent = new Connection { Name = "Gateway", ConnectionType = ConnectionType.SSHShell };
            var child = new Connection { Name = "Inner", ConnectionType = ConnectionType.Telnet };
            parent.AddChild(child);
            var window = this.home.Start(parent);
            window.SelectConnection(child);
            Assert.Equal(child.ID, window.CurrentConnection?.ID);

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<Gtk.MessageDialog>(sure => sure.Respond(Gtk.ResponseType.Yes),
                () => Refactoring(window, nameof(UnParentConnectionRefactoring)).Activate()));

            var stored = this.home.Stored();
            Assert.False(stored.Single(c => c.ID == parent.ID).HasChildren);
            Assert.Contains(stored, c => c.ID == child.ID);
            window.Destroy();
        }

        [Fact]
        public void ViewOtpShowsTheCodeOfTheKeyTypedOnTheOtpPage()
        {
            var session = new Connection { Name = "Server", ConnectionType = ConnectionType.RDPConfigured, Host = "srv01" };
            var window = this.home.Start(session);
            window.SelectConnection(session);
            string code = null;

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<ConnectionSessionSettingsWindow>(settings =>
            {
                var page = Page<ConnectionOTPSettingsView>(settings);
                var source = Field<Gtk.ComboBox>(page, "cbSource");
                source.Model.Foreach((model, path, iter) => (CredentialSourceMode)model.GetValue(iter, 1) == CredentialSourceMode.CustomCredentials && Select(source, iter));
                Field<PasswordEntry>(page, "txtKey").Password = "GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ";
                Field<Gtk.SpinButton>(page, "sbTimeStep").Value = 65535;
                ((Gtk.Button)settings.DefaultWidget).Click();
            }, () => ActionTests.Menu(window, "mnuEdit").Activate()));
            window.SelectConnection(session);
            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<ViewOTPWindow>(view =>
            {
                code = ModalAnswer.Field<Gtk.Entry>(view, "txtCode").Text;
                view.Respond(Gtk.ResponseType.Close);
            }, () => SessionMenuItem(window, "View OTP").Activate()));

            var expected = OtpHelper.Generate("GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ", 65535, OTPHashAlgorithm.SHA1, OTPCodeSize.SixDigit, string.Empty, string.Empty).Code;
            Assert.Equal(expected, code);
            window.Destroy();
        }

        /// <summary>
        /// Adds an entry from the Edit menu: the kind picked by its text in the Add window, the kind's page filled, the entry named and saved.
        /// </summary>
        private Connection Add<TPage>(string menu, string kind, Action<TPage> fill) where TPage : Gtk.Widget
        {
            var window = this.home.Start();

            ActionTests.RunInMainLoop(() => ModalAnswer.Answering<AddConnectionWindow, BaseConnectionSettingsWindow>(add =>
            {
                var types = ModalAnswer.Field<Gtk.TreeView>(add, "tvTypes");
                types.Model.Foreach((model, path, iter) => (string)model.GetValue(iter, 0) == kind && Select(types, iter));
                add.Respond(Gtk.ResponseType.Accept);
            }, settings =>
            {
                fill(Page<TPage>(settings));
                EntrySettingsWindowTests.NameField(settings).Text = "New entry";
                ((Gtk.Button)settings.DefaultWidget).Click();
            }, () => ActionTests.Menu(window, menu).Activate()));

            window.Destroy();
            return Assert.Single(this.home.Stored());
        }

        private static TPage Page<TPage>(BaseConnectionSettingsWindow settings)
        {
            return Field<Gtk.Stack>(settings, "settingsStack").Children.OfType<TPage>().Single();
        }

        internal static bool Select(Gtk.TreeView view, Gtk.TreeIter iter)
        {
            view.Selection.SelectIter(iter);
            return true;
        }

        private static bool Select(Gtk.ComboBox box, Gtk.TreeIter iter)
        {
            box.SetActiveIter(iter);
            return true;
        }

        internal static Gtk.MenuItem SessionMenuItem(MainWindow window, string label)
        {
            return new SessionMenu(window).Children.OfType<Gtk.MenuItem>().Single(item => item.Label == label);
        }

        private static Gtk.MenuItem Refactoring(MainWindow window, string name)
        {
            var refactoring = (Gtk.Menu)SessionMenuItem(window, "Refactoring").Submenu;
            return refactoring.Children.OfType<Gtk.MenuItem>().Single(item => item.Name == name);
        }
    }
}

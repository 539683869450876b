using System;
using System.Linq;
using Client.Views.Connections.CredentialSettings;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    /// <summary>
    /// The credentials that View Password shows and that a session opens with, taken from the credential entry's resolver, from
    /// the started program: a Username / Password entry with no server; the password managers against the stand-in server.
    /// </summary>
    [Collection("Gtk")]
    public class CredentialResolutionTests : IDisposable
    {
        private readonly ProgramHome home = new ProgramHome();

        public void Dispose()
        {
            this.home.Dispose();
        }

        [Fact]
        public void CopyUserNameAndPasswordOfAUsernamePasswordCredentialCopiesWhatItsPageSaved()
        {
            var credential = Credential("Admin account", CredentialResolverConnectionType.Default);
            credential.Credentials.UserName = "admin";
            credential.Credentials.Password = "Adm1n-pass";
            var window = this.home.Start(credential);

            ActionManager.CopyUserNameAndPassword(credential);

            Assert.Equal("admin" + Environment.NewLine + "Adm1n-pass", ClipboardManager.GetText());
            window.Destroy();
        }

        [Fact]
        public void ViewPasswordOfASessionShowsTheTeamPassItemOfItsCredential()
        {
            using (var server = new StandInServer())
            {
                var credential = Credential("TeamPass build", CredentialResolverConnectionType.TeamPass);
                credential.Credentials.TeamPassHost = server.Url;
                credential.Credentials.TeamPassApiKey = "tp-api-key";
                credential.Credentials.TeamPassAccountID = "11";
                var session = Session(credential);
                var window = this.home.Start(credential, session);

                Assert.Equal(("build", string.Empty, "Bu1ld-pass"), ViewPassword(session));
                window.Destroy();
            }
        }

        [Fact]
        public void OpeningASessionPreparesItWithThePleasantCredentialOfItsCredentialEntry()
        {
            using (var server = new StandInServer())
            {
                var credential = Credential("Backup account", CredentialResolverConnectionType.PleasantPassword);
                credential.Credentials.PleasantPasswordServerWebUrl = "http://127.0.0.1";
                credential.Credentials.PleasantPasswordServerPort = new Uri(server.Url).Port;
                credential.Credentials.PleasantPasswordServerUserName = "rdm";
                credential.Credentials.PleasantPasswordServerPassword = "rdm-pass";
                credential.Credentials.PleasantPasswordServerCredentialID = "5d1e0f4b-7c55-4e1a-bb8e-6a9f0e2d1001";
                var session = Session(credential);
                var window = this.home.Start(credential, session);

                var prepared = session.Prepare(true);

                Assert.Equal("svc-backup", prepared.Terminal.Username);
                Assert.Equal("Vault-pa55", prepared.Terminal.Password);
                window.Destroy();
            }
        }

        [Fact]
        public void ViewPasswordOfAKeeperCredentialShowsItsRecordFromTheVault()
        {
            using (var server = new StandInServer())
            {
                Environment.SetEnvironmentVariable("KEEPER_SERVER_URL", server.Url);
                try
                {
                    var credential = Credential("Keeper build", CredentialResolverConnectionType.KeeperSdk);
                    credential.Credentials.KeeperUsername = "rdm@example.test";
                    credential.Credentials.KeeperPassword = "keeper-pass";
                    credential.Credentials.KeeperAccountId = "rec-build";
                    var window = this.home.Start(credential);

                    Assert.Equal(("kbuild", string.Empty, "K33per-pass"), ViewPassword(credential));
                    window.Destroy();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("KEEPER_SERVER_URL", null);
                }
            }
        }

        [Fact]
        public void TheKeeperPagesSelectButtonListsTheVaultsRecordsAndKeepsTheOneChosen()
        {
            using (var server = new StandInServer())
            {
                Environment.SetEnvironmentVariable("KEEPER_SERVER_URL", server.Url);
                try
                {
                    var credential = Credential("Keeper build", CredentialResolverConnectionType.KeeperSdk);
                    credential.Credentials.KeeperUsername = "rdm@example.test";
                    credential.Credentials.KeeperPassword = "keeper-pass";
                    var window = this.home.Start();
                    var page = new KeeperCredentialSettingsView(credential);
                    string[] listed = null;

                    ModalAnswer.Answering<SelectKeeperCredentialsWindow>(
                        select =>
                        {
                            var tree = ModalAnswer.Field<Gtk.TreeView>(select, "tvCredTree");
                            tree.ExpandAll();
                            listed = new[] { "0", "0:0", "0:0:0", "0:1" }.Select(path => tree.Model.GetIter(out var row, new Gtk.TreePath(path)) ? (string)tree.Model.GetValue(row, 0) : null).ToArray();
                            tree.Selection.SelectPath(new Gtk.TreePath("0:0:0"));
                            ModalAnswer.Field<Gtk.Button>(select, "butOk").Click();
                        },
                        () => ModalAnswer.Call(page, "OnBrowseAccount"));

                    Assert.Equal(new[] { "My Vault", "Servers", "Build server", "Mail" }, listed);
                    Assert.Equal("rec-build", ModalAnswer.Field<Gtk.Entry>(page, "txtAccountID").Text);
                    window.Destroy();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("KEEPER_SERVER_URL", null);
                }
            }
        }

        [Fact]
        public void TheBitwardenWindowListsTheLoginsOfTheAccountVault()
        {
            using (var server = new StandInServer())
            {
                var window = this.home.Start();
                var settings = Daldevel.RemoteDesktopManager.Kernel.DataSourceService.UserSettings;
                settings.BitwardenUsername = "rdm@example.test";
                settings.BitwardenPassword = "bw-pass";
                settings.BitwardenCustomUrl = server.Url;
                string[] listed = null;

                global::Core.ISelectBitwardenPasswordEntryResult result = null;
                ModalAnswer.Answering<SelectBitwardenEntryWindow>(
                    select =>
                    {
                        var tree = ModalAnswer.Field<Gtk.TreeView>(select, "treeAccount");
                        tree.Model.GetIter(out var root, new Gtk.TreePath("0"));
                        listed = new string[tree.Model.IterNChildren(root)];
                        for (int i = 0; i < listed.Length; i++)
                        {
                            tree.Model.GetIter(out var row, new Gtk.TreePath("0:" + i));
                            listed[i] = (string)tree.Model.GetValue(row, 0);
                        }

                        tree.Selection.SelectPath(new Gtk.TreePath("0:1"));
                        select.Respond(Gtk.ResponseType.Ok);
                    },
                    () => result = Daldevel.RemoteDesktopManager.Kernel.UIService.Service.ShowSelectBitwardenEntry());

                Assert.Equal(new[] { "Build server", "Router" }, listed);
                Assert.Equal("Bw-router-pass", result.SelectedAccount.Password);
                window.Destroy();
            }
        }

        [Fact]
        public void ASecretServerRestCredentialStopsAtTheLicenceCheckOfTheFreeEdition()
        {
            var credential = Credential("Secret", CredentialResolverConnectionType.SecretServerRest);
            credential.Credentials.SecretServerWebUrl = "http://127.0.0.1:9";

            Assert.Throws<UserCancelConnectionException>(() => CredentialTypeManager.ResolveCredentials(credential, null, CredentialRepositoryDestination.Default, CredentialResolveMode.DisplayResultOnFailure, false));
        }

        [Fact]
        public void ViewPasswordOfASessionWithASolroTiarkCredentialStopsAtTheLicenceCheck()
        {
            var credential = Credential("Vault account", CredentialResolverConnectionType.SolroTiarkAAM);
            credential.Credentials.SolroTiarkUrl = "http://127.0.0.1:9";
            var session = Session(credential);
            var window = this.home.Start(credential, session);

            Assert.Equal((null, null, null), ViewPassword(session));
            window.Destroy();
        }

        internal static Connection Credential(string name, CredentialResolverConnectionType kind)
        {
            var credential = new Connection { Name = name, ConnectionType = ConnectionType.Credential };
            credential.Credentials.CredentialType = kind;
            return credential;
        }

        internal static Connection Session(Connection credential)
        {
            var session = new Connection { Name = "Build server", ConnectionType = ConnectionType.SSHShell, Host = "127.0.0.1" };
            session.CredentialConnectionID = credential.ID.ToString();
            return session;
        }

        /// <summary>
        /// The user name, domain and password that View Password shows for the entry, as ActionManager runs it.
        /// </summary>
        internal static (string, string, string) ViewPassword(Connection entry)
        {
            (string, string, string) shown = (null, null, null);
            ModalAnswer.Answering<ViewPasswordWindow>(
                window =>
                {
                    shown = (ModalAnswer.Field<Gtk.Entry>(window, "txtUserName").Text, ModalAnswer.Field<Gtk.Entry>(window, "txtDomain").Text, ModalAnswer.Field<Gtk.Entry>(window, "txtPassword").Text);
                    window.Respond(Gtk.ResponseType.Close);
                },
                () => ActionManager.ViewPassword(entry));
            return shown;
        }
    }
}

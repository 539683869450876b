using System;
using System.IO;
using System.Reflection;
using Client.Windows.MyAccountSettings;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Daldevel.RemoteDesktopManager.Kernel;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class PasswordManagerWindowTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void TheSecretServerWindowListsTheReadersEntriesByFolderAndHandsBackTheOneChosen()
        {
            var credential = new CredentialsConnection { SecretServerWebUrl = string.Empty, SecretServerUsername = "jdoe" };
            var reader = new SecretServerReader(credential)
            {
                Proxy = new Entries(new SecretServerEntry(8, 0, "Web admin", 6000, "Password", string.Empty), new SecretServerEntry(7, 2, "SQL admin", 6000, "Password", "/Servers/SQL"))
            };
            var window = new SelectSecretServerEntryWindow(credential, reader);
            var tree = (Gtk.TreeView)typeof(SelectSecretServerEntryWindow).GetField("treeSecretServer", Private).GetValue(window);
            var response = Gtk.ResponseType.None;
            window.Response += (sender, args) => response = args.ResponseId;

            var path = new Gtk.TreePath("0:1:0:0");
            tree.Selection.SelectPath(path);
            tree.ActivateRow(path, tree.Columns[0]);

            Assert.Equal(Gtk.ResponseType.Ok, response);
            Assert.Equal(7, window.SelectedSecretServerEntry.SecretId);
            tree.Model.GetIter(out var folder, new Gtk.TreePath("0:1:0"));
            Assert.Equal("SQL", tree.Model.GetValue(folder, 0));
            window.Destroy();
        }

        [Fact]
        public void TheSecretServerAccountWindowSavesTheAccountInTheUserSettingsOfTheDataSource()
        {
            var home = Path.Combine(Path.GetTempPath(), "rdm-account-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            DataSourceService.DataSource = new SQLiteConnectionDataSource { Database = Path.Combine(home, "Connections.db") };
            ForgetUserSettings();
            try
            {
                var window = new SecretServerMyAccountSettingsWindow();
                ((Gtk.Entry)typeof(SecretServerMyAccountSettingsWindow).GetField("txtUsername", Private).GetValue(window)).Text = "jdoe";
                ((Gtk.Entry)typeof(SecretServerMyAccountSettingsWindow).GetField("txtDomain", Private).GetValue(window)).Text = "ACME";
                ((global::Client.Views.Controls.PasswordEntry)typeof(SecretServerMyAccountSettingsWindow).GetField("txtPassword", Private).GetValue(window)).Password = "s3cret";
                ((Gtk.Button)window.DefaultWidget).Click();
                window.Destroy();

                ForgetUserSettings();
                Assert.Equal("jdoe", DataSourceService.UserSettings.SecretServerUsername);
                Assert.Equal("ACME", DataSourceService.UserSettings.SecretServerDomain);
                Assert.Equal("s3cret", DataSourceService.UserSettings.SecretServerPassword);
            }
            finally
            {
                ForgetUserSettings();
                DataSourceService.DataSource = null;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                if (Directory.Exists(home))
                {
                    Directory.Delete(home, true);
                }
            }
        }

        /// <summary>
        /// Drops the user settings that DataSourceService keeps, so that the next read loads them from the data source's file.
        /// </summary>
        private static void ForgetUserSettings()
        {
            typeof(DataSourceService).GetField("userSettings", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>
        /// A Secret Server as the reader sees it: the secrets that it lists.
        /// </summary>
        private sealed class Entries : ISecretServerAdapter
        {
            private readonly SecretServerEntry[] entries;

            public Entries(params SecretServerEntry[] entries)
            {
                this.entries = entries;
            }

            public bool IsConnected => true;

            public SecretServerEntry[] GetEntries() => this.entries;

            public SecretServerGetCredentialsResult GetCredentials(string secretId) => throw new NotSupportedException();

            public string GetIDByName(string secretName) => throw new NotSupportedException();

            public string GetName(string secretId) => throw new NotSupportedException();

            public string GetTemplate(string secretId) => throw new NotSupportedException();

            public bool IsSecretIdExists(string secretId) => throw new NotSupportedException();

            public void Dispose()
            {
            }
        }
    }
}

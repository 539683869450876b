using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Client.Interfaces;
using Client.Windows.ConnectionSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class EntrySettingsWindowTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-entry-settings-" + Guid.NewGuid());

        public EntrySettingsWindowTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.folder, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.folder, "data"));
            DataSourceService.DataSource = new SQLiteConnectionDataSource { Database = this.Database };
        }

        private string Database => Path.Combine(this.folder, "Connections.db");

        public void Dispose()
        {
            DataSourceService.DataSource = null;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Theory]
        [InlineData(ConnectionType.Group, typeof(ConnectionGroupSettingsWindow))]
        [InlineData(ConnectionType.Credential, typeof(ConnectionCredentialsSettingsWindow))]
        [InlineData(ConnectionType.Document, typeof(ConnectionDocumentSettingsWindow))]
        [InlineData(ConnectionType.DataEntry, typeof(ConnectionDataEntrySettingsWindow))]
        [InlineData(ConnectionType.Contact, typeof(ConnectionContactSettingsWindow))]
        public void AnEntryEditedInItsSettingsWindowIsSavedInTheDataSource(ConnectionType kind, Type windowType)
        {
            var (edited, window) = this.OpenEditor(kind);
            var response = Gtk.ResponseType.None;
            window.Response += (sender, args) => response = args.ResponseId;

            NameField(window).Text = "Renamed";
            ((Gtk.Button)window.DefaultWidget).Click();
            window.Destroy();

            // On Accept, ActionManager.EditConnection saves the edited copy over the stored entry.
            Assert.IsType(windowType, window);
            Assert.Equal(Gtk.ResponseType.Accept, response);
            var before = new SQLiteConnectionDataSource { Database = this.Database }.GetConnections().Single();
            ConnectionManager.SaveConnection(DataSourceManager.DataSource, edited, before, ConnectionDataSourceDestination.Default, true, true);
            var read = Assert.Single(new SQLiteConnectionDataSource { Database = this.Database }.GetConnections());
            Assert.Equal(edited.ID, read.ID);
            Assert.Equal(kind, read.ConnectionType);
            Assert.Equal("Renamed", read.Name);
        }

        [Fact]
        public void AnEmptyRequiredNameIsRefusedAndTheWindowDoesNotAccept()
        {
            var (edited, window) = this.OpenEditor(ConnectionType.Credential);
            var response = Gtk.ResponseType.None;
            window.Response += (sender, args) => response = args.ResponseId;

            NameField(window).Text = string.Empty;
            ((Gtk.Button)window.DefaultWidget).Click();

            Assert.Equal(Gtk.ResponseType.None, response);
            Assert.Equal("Original", edited.Name);
            window.Destroy();
        }

        /// <summary>
        /// Opens a stored entry as ActionManager.EditConnection does: a copy of the engine's entry in the editor of its kind.
        /// </summary>
        private (Connection, BaseConnectionSettingsWindow) OpenEditor(ConnectionType kind)
        {
            var entry = new Connection { Name = "Original", Group = kind == ConnectionType.Group ? "Original" : string.Empty, ConnectionType = kind };
            entry.Credentials.CredentialType = CredentialResolverConnectionType.Default;
            entry.Document.Filename = "https://intranet/notes.txt"; // a document's file is required too
            DataSourceManager.DataSource.SaveConnection(entry);
            ConnectionManager.LoadConnections(DataSourceManager.DataSource);
            var edited = EngineCurrencyManager.CurrentUIEngine.FindConnection(entry.ID).Clone(true);

            return (edited, ConnectionEditorManager.GetEditor(edited, ConnectionEditMode.Default, false, true, false));
        }

        internal static Gtk.Entry NameField(BaseConnectionSettingsWindow window)
        {
            var stack = (Gtk.Stack)typeof(BaseConnectionSettingsWindow).GetField("settingsStack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
            var view = stack.Children.OfType<IGeneralSettingsView>().Single();
            return (Gtk.Entry)view.GetType().GetField("txtName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using Client.Menus;
using Client.Views.Controls;
using Client.Windows;
using Client.Windows.Login;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;
using static RemoteDesktopManager.Tests.Client.ModalAnswer;

namespace RemoteDesktopManager.Tests.Client
{
    [Collection("Gtk")]
    public class ImportExportWindowTests
    {
        // Export All of the session menu, once unprotected (.rdm, JSON) and once with a master key (.xml), each to the file name
        // it proposes; the entries deleted, then imported back from the file (the master key asked for the protected one).
        [Fact]
        public void EntriesExportedFromTheSessionMenuImportBackTheSameUnprotectedAndProtected()
        {
            using (var home = new ProgramHome())
            {
                var entries = new[]
                {
                    new Connection { Name = "Database", Group = "Servers", Host = "db01", UserName = "admin", ConnectionType = ConnectionType.RDPConfigured },
                    new Connection { Name = "Build", Host = "build01", UserName = "ci", ConnectionType = ConnectionType.SSHShell },
                };
                var window = home.Start(entries);
                var folder = Path.Combine(Path.GetTempPath(), "rdm-export-" + Guid.NewGuid());
                Directory.CreateDirectory(folder);
                try
                {
                    foreach (var (item, masterKey) in new[] { ("Export All Entries (.rdm)", string.Empty), ("Export All Entries (.xml)", "master") })
                    {
                        string file = null;
                        var menu = new SessionMenu(window);
                        Answering<Gtk.MessageDialog, SelectExportModeWindow, Gtk.FileChooserDialog>(sure => sure.Respond(Gtk.ResponseType.Yes), export =>
                        {
                            Field<Gtk.CheckButton>(export, "chkUseMasterKey").Active = masterKey.Length > 0;
                            Field<PasswordEntry>(export, "txtMasterKey").Password = masterKey;
                            export.Respond(Gtk.ResponseType.Ok);
                        }, chooser =>
                        {
                            while (chooser.Filename == null && Gtk.Application.EventsPending())
                            {
                                Gtk.Application.RunIteration();
                            }

                            file = Path.Combine(folder, Path.GetFileName(chooser.Filename));
                            chooser.SetFilename(file);
                            chooser.Respond(Gtk.ResponseType.Accept);
                        }, () => MainWindowMenuTests.MenuItem(menu, item).Activate());
                        menu.Destroy();

                        Assert.EndsWith(masterKey.Length > 0 ? ".xml" : ".rdm", file);
                        Assert.Equal(masterKey.Length > 0, ImportExportService.IsProtected(File.ReadAllText(file)));
                        Array.ForEach(home.Stored(), entry => DataSourceService.DataSource.DeleteConnection(entry));

                        Action<SelectImportFileWindow> choose = import =>
                        {
                            Field<Gtk.ListStore>(import, "storeImports").AppendValues(file);
                            import.Respond(Gtk.ResponseType.Ok);
                        };
                        Action<ImportItemsWindow> keepAll = items => items.Respond(Gtk.ResponseType.Ok);
                        if (masterKey.Length == 0)
                        {
                            Answering(choose, keepAll, () => SessionMenuManager.DoImport());
                        }
                        else
                        {
                            Answering<SelectImportFileWindow, LoginPasswordWindow, ImportItemsWindow>(choose, login =>
                            {
                                Field<PasswordEntry>(login, "txtPassword").Password = masterKey;
                                Call(login, "OnOk");
                            }, keepAll, () => SessionMenuManager.DoImport());
                        }

                        var imported = home.Stored().OrderBy(entry => entry.Name).Select(entry => (entry.ID, entry.Name, entry.Group, entry.Host, entry.UserName, entry.ConnectionType));
                        Assert.Equal(entries.OrderBy(entry => entry.Name).Select(entry => (entry.ID, entry.Name, entry.Group, entry.Host, entry.UserName, entry.ConnectionType)), imported);
                    }
                }
                finally
                {
                    window.Destroy();
                    Directory.Delete(folder, true);
                }
            }
        }

        // SelectImportFileWindow itself checks no file name: it answers OK with what its list holds. The import command
        // (SessionMenuManager.DoImport) refuses a name that is not a file: nothing is read, no entry is added.
        [Fact]
        public void AnEmptyFileNameChosenInTheImportWindowImportsNothing()
        {
            var folder = Path.Combine(Path.GetTempPath(), "rdm-import-" + Guid.NewGuid());
            DataSourceService.DataSource = new SQLiteConnectionDataSource { Database = Path.Combine(folder, "Connections.db") };
            try
            {
                string[] files = null;
                Answering<SelectImportFileWindow>(window =>
                {
                    Field<Gtk.ListStore>(window, "storeImports").AppendValues(string.Empty);
                    files = window.FilesList;
                    window.Respond(Gtk.ResponseType.Ok);
                }, () => SessionMenuManager.DoImport(null));

                Assert.Equal(new[] { string.Empty }, files);
                Assert.Empty(DataSourceService.DataSource.GetConnections());
            }
            finally
            {
                DataSourceService.DataSource = null;
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}

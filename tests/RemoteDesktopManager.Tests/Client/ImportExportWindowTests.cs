using System;
using System.IO;
using Client.Windows;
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

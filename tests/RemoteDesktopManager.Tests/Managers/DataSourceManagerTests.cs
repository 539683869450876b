using System;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Managers
{
    [Collection("DataSource")]
    public class DataSourceManagerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-datasource-" + Guid.NewGuid());

        public void Dispose()
        {
            DataSourceService.DataSource = null;
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void AnEntrySavedInTheLocalDataSourceIsReadBackAfterReopening()
        {
            var database = Path.Combine(this.folder, "Connections.db");
            DataSourceService.DataSource = new SQLiteConnectionDataSource { Name = "Local", Database = database };
            var entry = new Connection { Name = "Web server", Group = @"Servers\Web", Host = "web01", ConnectionType = ConnectionType.RDPConfigured };

            DataSourceManager.GetCurrentDataSource().SaveConnection(entry);
            var reopened = new SQLiteConnectionDataSource { Database = database }.GetConnections();

            var read = Assert.Single(reopened);
            Assert.Equal(entry.ID, read.ID);
            Assert.Equal("Web server", read.Name);
            Assert.Equal(@"Servers\Web", read.GroupMain);
            Assert.Equal("web01", read.Host);
            Assert.True(new SQLiteConnectionDataSource { Database = database }.DeleteConnection(read));
            Assert.Empty(DataSourceManager.GetCurrentDataSource().GetConnections());
        }

        [Fact]
        public void AnEntryIsCreatedFromASharedTemplateOfTheDataSource()
        {
            DataSourceService.DataSource = new SQLiteConnectionDataSource { Database = Path.Combine(this.folder, "Connections.db") };
            var template = new Connection { Name = "RDP template", Host = "template-host", SharedTemplate = true, ConnectionType = ConnectionType.RDPConfigured };
            DataSourceManager.DataSource.SaveConnection(template);

            var created = TemplateManager.CreateFromTemplate(template.ID.ToString());

            Assert.NotEqual(template.ID, created.ID);
            Assert.False(created.SharedTemplate);
            Assert.Equal("template-host", created.Host);
            Assert.Null(TemplateManager.CreateFromTemplate(Guid.NewGuid().ToString()));
        }
    }
}

using System;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;
using Xunit;

namespace RemoteDesktopManager.Tests.Business
{
    [Collection("DataSource")]
    public class CredentialInheritedResolverTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rdm-inherited-" + Guid.NewGuid());

        public void Dispose()
        {
            DataSourceService.DataSource = null;
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void AnEntryTakesTheCredentialsOfItsParentFolder()
        {
            var dataSource = new SQLiteConnectionDataSource { Name = "Local", Database = Path.Combine(this.folder, "Connections.db") };
            DataSourceService.DataSource = dataSource;
            dataSource.SaveConnection(new Connection { Name = "Servers", Group = "Servers", ConnectionType = ConnectionType.Group, UserName = "admin", Domain = "corp", Password = "s3cret" });
            var entry = new Connection { Name = "Web server", Group = "Servers", Host = "web01", ConnectionType = ConnectionType.RDPConfigured };
            dataSource.SaveConnection(entry);
            ConnectionService.LoadConnections(dataSource);

            var resolver = new CredentialInheritedResolver(entry.Credentials);

            Assert.True(resolver.Execute(entry, entry, CredentialRepositoryDestination.Default));
            Assert.Equal("admin", resolver.UserName);
            Assert.Equal("corp", resolver.Domain);
            Assert.Equal("s3cret", resolver.Password);
        }
    }
}

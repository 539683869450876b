using System.Linq;
using System.Security;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Newtonsoft.Json;
using Xunit;

namespace RemoteDesktopManager.Tests.Managers
{
    public class ImportExportManagerTests
    {
        [Fact]
        public void AnExportProtectedByAMasterKeyImportsBackWithoutCredentials()
        {
            var entry = new Connection { Name = "Database", Group = "Servers", Host = "db01", UserName = "admin", Password = "secret", ConnectionType = ConnectionType.RDPConfigured };
            var masterKey = new SecureString();
            foreach (var c in "master")
            {
                masterKey.AppendChar(c);
            }

            var exported = ImportExportManager.ExportToRDMString(new[] { entry }, false, false, false, masterKey);
            var imported = JsonConvert.DeserializeObject<Connection[]>(ImportExportManager.Unprotect(exported, "master"));

            Assert.DoesNotContain("db01", exported);
            var read = Assert.Single(imported);
            Assert.Equal(entry.ID, read.ID);
            Assert.Equal("db01", read.Host);
            Assert.Null(read.Password);
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => ImportExportManager.Unprotect(exported, "wrong"));
        }

        [Fact]
        public void AnEntryExportedToAnRdpFileImportsBackTheSame()
        {
            var entry = new Connection { Name = "Desktop", Host = "host01:3390", UserName = "alice", Domain = "corp", ConnectionType = ConnectionType.RDPConfigured };
            entry.RDP.GatewayHostname = "gateway01";
            var file = System.IO.Path.GetTempFileName();
            try
            {
                ImportExportManager.ExportToRDPFile(entry, file);
                var read = ImportExportManager.BuildRDPConnection(System.IO.File.ReadAllText(file));

                Assert.Equal(ConnectionType.RDPConfigured, read.ConnectionType);
                Assert.Equal(new[] { "host01:3390", "alice", "corp", "gateway01" }, new[] { read.Host, read.UserName, read.Domain, read.RDP.GatewayHostname });
            }
            finally
            {
                System.IO.File.Delete(file);
            }
        }
    }
}

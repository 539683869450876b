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
        public void AnRdpFileBecomesAnEntry()
        {
            var entry = ImportExportManager.BuildRDPConnection("screen mode id:i:2\r\nfull address:s:host01:3390\r\nusername:s:alice\r\n");

            Assert.Equal(ConnectionType.RDPConfigured, entry.ConnectionType);
            Assert.Equal("host01:3390", entry.Host);
            Assert.Equal("alice", entry.UserName);
        }
    }
}

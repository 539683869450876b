using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Xunit;

namespace RemoteDesktopManager.Tests.Business
{
    public class CredentialResolverTests
    {
        [Fact]
        public void ADataEntryGivesItsUserNameDomainAndPassword()
        {
            var entry = new Connection { Name = "Database account", ConnectionType = ConnectionType.DataEntry };
            entry.DataEntry.UserName = "dbadmin";
            entry.DataEntry.Domain = "corp";
            entry.DataEntry.Password = "s3cret";

            var resolver = new DataEntryCredentialResolver(entry.Credentials);

            Assert.True(resolver.Execute(entry, entry, CredentialRepositoryDestination.Default));
            Assert.Equal("dbadmin", resolver.UserName);
            Assert.Equal("corp", resolver.Domain);
            Assert.Equal("s3cret", resolver.Password);
        }

        [Fact]
        public void APrivateKeyCredentialGivesItsUserAndPutsTheKeyInTheSshEntry()
        {
            var credential = new Connection { Name = "Deploy key", ConnectionType = ConnectionType.Credential };
            credential.Credentials.CredentialType = CredentialResolverConnectionType.PrivateKey;
            credential.Credentials.PrivateKeyOverrideUsername = "deploy";
            credential.Credentials.PrivateKeyOverridePassword = "passphrase";
            credential.Credentials.PrivateKeyData = "-----BEGIN OPENSSH PRIVATE KEY-----";
            var owner = new Connection { Name = "Build server", ConnectionType = ConnectionType.SSHShell };

            var resolver = CredentialTypeManager.ResolveCredentials(credential, owner, CredentialRepositoryDestination.Default, CredentialResolveMode.DisplayResultOnFailure, false);

            Assert.IsType<CredentialPrivateKeyResolver>(resolver);
            Assert.Equal("deploy", resolver.UserName);
            Assert.Equal("passphrase", resolver.Password);
            Assert.Equal("-----BEGIN OPENSSH PRIVATE KEY-----", owner.Terminal.PrivateKeyData);
        }

        [Fact]
        public void APleasantPasswordServerCredentialIsReadFromTheServer()
        {
            // A stand-in for the server on 127.0.0.1: the token, the credential and its password (plain sockets: HttpListener left Mono's AppDomain unload hanging at times).
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            int port = ((IPEndPoint)server.LocalEndpoint).Port;
            var id = Guid.NewGuid();
            var serving = new Thread(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    using (var client = server.AcceptTcpClient())
                    {
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        string path = reader.ReadLine().Split(' ')[1];
                        int length = 0;
                        for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                        {
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            {
                                length = int.Parse(line.Substring(15).Trim());
                            }
                        }

                        reader.Read(new char[length], 0, length);
                        string body = path.EndsWith("/Token") ? "{\"access_token\":\"token-1\"}"
                            : path.EndsWith("/password") ? "\"Vault-pa55\""
                            : "{\"Id\":\"" + id + "\",\"Username\":\"svc-backup\"}";
                        byte[] data = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nConnection: close\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body);
                        stream.Write(data, 0, data.Length);
                    }
                }
            }) { IsBackground = true };
            serving.Start();

            try
            {
                var credential = new Connection { Name = "Backup account", ConnectionType = ConnectionType.Credential };
                credential.Credentials.CredentialType = CredentialResolverConnectionType.PleasantPassword;
                credential.Credentials.PleasantPasswordServerWebUrl = "http://127.0.0.1";
                credential.Credentials.PleasantPasswordServerPort = port;
                credential.Credentials.PleasantPasswordServerUserName = "rdm";
                credential.Credentials.PleasantPasswordServerPassword = "rdm-pass";
                credential.Credentials.PleasantPasswordServerCredentialID = id.ToString();

                var resolver = CredentialTypeManager.ResolveCredentials(credential, null, CredentialRepositoryDestination.Default, CredentialResolveMode.DisplayResultOnFailure, false);

                Assert.IsType<CredentialPleasantPasswordServerResolver>(resolver);
                Assert.Equal("svc-backup", resolver.UserName);
                Assert.Equal("Vault-pa55", resolver.Password);
                Assert.True(serving.Join(5000));
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ASolroTiarkCredentialIsLookedUpToItsResolver()
        {
            var credentials = new CredentialsConnection { CredentialType = CredentialResolverConnectionType.SolroTiarkAAM };

            Assert.IsType<CredentialSolroTiarkResolver>(CredentialTypeManager.GetResolver(credentials));
        }
    }
}

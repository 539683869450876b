using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Exports entries to the RDM format (JSON or XML of the entries), protected by a master key when one is given (an empty key is none),
    /// and builds an entry from the content of an .rdp file.
    /// </summary>
    public static class ImportExportService
    {
        #region Constants
        private const string ProtectedPrefix = "RDMPROTECTED:";
        #endregion

        #region Methods
        public static Connection BuildRDPConnection(string rdpContent)
        {
            var settings = rdpContent.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split(new[] { ':' }, 3))
                .Where(parts => parts.Length == 3)
                .GroupBy(parts => parts[0].Trim(), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First()[2].Trim(), StringComparer.OrdinalIgnoreCase);

            settings.TryGetValue("full address", out var host);
            settings.TryGetValue("username", out var userName);
            settings.TryGetValue("domain", out var domain);
            settings.TryGetValue("gatewayhostname", out var gateway);
            var connection = new Connection
            {
                ConnectionType = ConnectionType.RDPConfigured,
                Host = host,
                Domain = domain,
            };
            connection.UserName = userName;
            connection.RDP.GatewayHostname = gateway;
            connection.RDP.GatewayUsageMethod = string.IsNullOrEmpty(gateway) ? RDPGatewayUsageMethod.Default : RDPGatewayUsageMethod.CustomSettings;
            return connection;
        }

        /// <summary>
        /// The names of the entries of the current data source that already point to the host (or its IP address), one per line; empty when there are none.
        /// </summary>
        public static string ExistList(string host, string ipAddress)
        {
            if (string.IsNullOrEmpty(host) && string.IsNullOrEmpty(ipAddress))
            {
                return string.Empty;
            }

            Connection[] connections = ConnectionService.Connections ?? new Connection[0];
            return string.Join(Environment.NewLine, connections
                .Where(c => !string.IsNullOrEmpty(c.Host) && (string.Equals(c.Host, host, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Host, ipAddress, StringComparison.OrdinalIgnoreCase)))
                .Select(c => c.Name));
        }

        public static void ExportToRDMFile(string fileName, Connection[] connections, bool includeCredentials, bool logExport, bool includeRelated, SecureString masterKey = null, bool removeAllGroups = false, bool includeSecurityGroups = false, bool excludeShortcuts = false, SerializationFormat serializationFormat = SerializationFormat.Json, RDMExportVersion version = RDMExportVersion.V2022_1)
        {
            File.WriteAllText(fileName, ExportToRDMString(connections, includeCredentials, logExport, includeRelated, masterKey, removeAllGroups, includeSecurityGroups, excludeShortcuts, false, serializationFormat, version));
        }

        public static string ExportToRDMString(Connection[] connections, bool includeCredentials, bool logExport, bool includeRelated, SecureString masterKey = null, bool removeAllGroups = false, bool includeSecurityGroups = false, bool excludeShortcuts = false, bool showWaitProgress = true, SerializationFormat serializationFormat = SerializationFormat.Json, RDMExportVersion version = RDMExportVersion.V2022_1)
        {
            var exported = connections.Select(c => c.Copy()).ToArray();
            foreach (var connection in exported)
            {
                if (!includeCredentials)
                {
                    connection.SetPassword(null);
                    connection.Credentials = new CredentialsConnection();
                }

                if (removeAllGroups)
                {
                    connection.Group = null;
                }
            }

            string content;
            if (serializationFormat == SerializationFormat.Json)
            {
                content = JsonConvert.SerializeObject(exported, Formatting.Indented);
            }
            else
            {
                using (var writer = new StringWriter())
                {
                    new XmlSerializer(typeof(Connection[])).Serialize(writer, exported);
                    content = writer.ToString();
                }
            }

            return masterKey == null || masterKey.Length == 0 ? content : ProtectedPrefix + Protect(content, StringUtils.FromSecureString(masterKey));
        }

        /// <summary>
        /// Whether the content of an export is protected by a master key.
        /// </summary>
        public static bool IsProtected(string content)
        {
            return content != null && content.StartsWith(ProtectedPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// The entries of an export (JSON or XML, protected by <paramref name="masterKey"/> or not).
        /// </summary>
        public static Connection[] ImportFromRDMString(string content, string masterKey = null)
        {
            string clear = Unprotect(content, masterKey).TrimStart();
            if (clear.StartsWith("[", StringComparison.Ordinal))
            {
                return JsonConvert.DeserializeObject<Connection[]>(clear) ?? new Connection[0];
            }

            using (var reader = new StringReader(clear))
            {
                return (Connection[])new XmlSerializer(typeof(Connection[])).Deserialize(reader);
            }
        }

        /// <summary>
        /// The content of an export protected by <paramref name="masterKey"/>, in clear; content that isn't protected is given back as it is.
        /// </summary>
        public static string Unprotect(string content, string masterKey)
        {
            if (!content.StartsWith(ProtectedPrefix, StringComparison.Ordinal))
            {
                return content;
            }

            var data = Convert.FromBase64String(content.Substring(ProtectedPrefix.Length));
            using (var aes = CreateAes(masterKey, data.Take(16).ToArray()))
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        private static Aes CreateAes(string masterKey, byte[] salt)
        {
            var aes = Aes.Create();
            using (var derive = new Rfc2898DeriveBytes(masterKey ?? string.Empty, salt, 10000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }

            return aes;
        }

        private static string Protect(string content, string masterKey)
        {
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            var data = Encoding.UTF8.GetBytes(content);
            using (var aes = CreateAes(masterKey, salt))
            using (var encryptor = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(salt.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray());
            }
        }
        #endregion

        /// <summary>
        /// Writes an RDP file that opens the entry's remote desktop with the fields that <see cref="BuildRDPConnection"/> reads back:
        /// its host, user, domain and gateway (the entry's name is the file's).
        /// </summary>
        public static void ExportToRDPFile(Connection connection, string fileName)
        {
            var fields = new[]
            {
                new[] { "full address", ConnectionTypeService.GetHost(connection) },
                new[] { "username", ConnectionTypeService.GetHostUserName(connection) },
                new[] { "domain", ConnectionTypeService.GetHostDomain(connection) },
                new[] { "gatewayhostname", connection.RDP.GatewayHostname },
            };
            var lines = fields.Where(field => !string.IsNullOrEmpty(field[1])).Select(field => field[0] + ":s:" + field[1]).ToList();
            if (!string.IsNullOrEmpty(connection.RDP.GatewayHostname))
            {
                lines.Add("gatewayusagemethod:i:1");
            }

            File.WriteAllLines(fileName, lines);
        }
    }
}

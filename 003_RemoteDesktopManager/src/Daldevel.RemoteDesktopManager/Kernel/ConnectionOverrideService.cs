using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The overrides of entries' credentials: the user's, kept with the data source as a string, and this machine's,
    /// kept in a file under the configuration folder. The user's come first.
    /// </summary>
    public static class ConnectionOverrideService
    {
        #region Members
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(BaseConnectionOverride[]));
        private static BaseConnectionOverride[] localOverrides;
        #endregion

        #region Properties
        public static BaseConnectionOverride[] ConnectionLocalOverrides => localOverrides ?? (localOverrides = LoadLocalOverrides());

        public static BaseConnectionOverride[] ConnectionUserOverrides { get; private set; } = new BaseConnectionOverride[0];

        public static string ConnectionUserOverridesSaverString
        {
            get => Serialize(ConnectionUserOverrides);
            set => ConnectionUserOverrides = string.IsNullOrEmpty(value) ? new BaseConnectionOverride[0] : Deserialize(value);
        }

        private static string LocalOverridesFileName => Path.Combine(FileService.ApplicationDirectory, "ConnectionOverrides.xml");
        #endregion

        #region Methods
        /// <summary>
        /// Puts the override's credentials into the entry.
        /// </summary>
        public static void ApplyOverride(Connection connection, OverrideMode mode, bool applyCredentials = true)
        {
            var connectionOverride = GetConnectionOverride(connection, mode);
            if (connectionOverride == null || !applyCredentials)
            {
                return;
            }

            if (!string.IsNullOrEmpty(connectionOverride.CredentialConnectionID))
            {
                connection.CredentialConnectionID = connectionOverride.CredentialConnectionID;
            }

            if (!string.IsNullOrEmpty(connectionOverride.PersonalCredentialConnectionID))
            {
                connection.PersonalConnectionID = connectionOverride.PersonalCredentialConnectionID;
            }

            if (connectionOverride.Credentials != null)
            {
                connection.Credentials = connectionOverride.Credentials;
            }
        }

        public static BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode)
        {
            return connection == null ? null : ConnectionUserOverrides.Concat(ConnectionLocalOverrides).FirstOrDefault(o => o.ConnectionID == connection.ID);
        }

        public static bool HasCredentialsOverride(Connection connection, OverrideMode mode = OverrideMode.All)
        {
            var connectionOverride = GetConnectionOverride(connection, mode);
            return connectionOverride != null
                && (!string.IsNullOrEmpty(connectionOverride.CredentialConnectionID) || !string.IsNullOrEmpty(connectionOverride.PersonalCredentialConnectionID) || connectionOverride.Credentials != null || !string.IsNullOrEmpty(connectionOverride.PamCredentialId));
        }

        public static bool HasOverride(Connection connection, OverrideMode mode = OverrideMode.All)
        {
            return GetConnectionOverride(connection, mode) != null;
        }

        public static void SetLocalConnectionOverrides(BaseConnectionOverride[] localOverridesToKeep)
        {
            localOverrides = localOverridesToKeep ?? new BaseConnectionOverride[0];
            File.WriteAllText(LocalOverridesFileName, Serialize(localOverrides));
        }

        public static void SetUserConnectionOverrides(BaseConnectionOverride[] userOverrides)
        {
            ConnectionUserOverrides = userOverrides ?? new BaseConnectionOverride[0];
        }

        private static BaseConnectionOverride[] Deserialize(string value)
        {
            using (var reader = new StringReader(value))
            {
                return (BaseConnectionOverride[])Serializer.Deserialize(reader);
            }
        }

        private static BaseConnectionOverride[] LoadLocalOverrides()
        {
            return File.Exists(LocalOverridesFileName) ? Deserialize(File.ReadAllText(LocalOverridesFileName)) : new BaseConnectionOverride[0];
        }

        private static string Serialize(BaseConnectionOverride[] overrides)
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, overrides);
                return writer.ToString();
            }
        }
        #endregion
    }
}

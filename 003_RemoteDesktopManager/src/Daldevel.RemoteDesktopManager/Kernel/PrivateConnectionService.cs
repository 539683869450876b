using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The private vaults of the data sources, kept by data source id while the data sources are listed.
    /// </summary>
    public static class PrivateConnectionService
    {
        #region Members
        private static readonly Dictionary<string, BaseConnectionDataSource> PrivateDataSources = new Dictionary<string, BaseConnectionDataSource>();
        #endregion

        #region Properties
        /// <summary>
        /// True while the private vault, not the data source, is the one shown and worked on.
        /// </summary>
        public static bool IsCurrent { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The entries of the private vault of the current data source.
        /// </summary>
        public static Connection[] Connections => EngineCurrencyManager.PrivateVaultEngine?.Connections ?? new Connection[0];

        /// <summary>
        /// Whether the current data source has a private vault.
        /// </summary>
        public static bool IsSupported()
        {
            return FindPrivateDataSource(DataSourceService.DataSource) != null;
        }

        public static bool IsSupported(BaseConnectionDataSource dataSource)
        {
            return FindPrivateDataSource(dataSource) != null;
        }

        /// <summary>
        /// Reads the entries of a private vault data source into its engine.
        /// </summary>
        public static void Refresh(BaseConnectionDataSource dataSource)
        {
            ConnectionService.LoadConnections(dataSource);
        }

        public static void ClearDataSources()
        {
            PrivateDataSources.Clear();
        }

        /// <summary>
        /// The private vault entry of a type whose name, or group and name, is the search string.
        /// </summary>
        public static PrivateSearchStringResult FindConnectionIDByName(string name, ConnectionType connectionType, CredentialResolverConnectionType credentialType)
        {
            var engine = EngineCurrencyManager.PrivateVaultEngine;
            if (engine == null || string.IsNullOrEmpty(name))
            {
                return null;
            }

            var candidates = credentialType == CredentialResolverConnectionType.OTP
                ? engine.OTPCredentials
                : engine.ConnectionWithSubConnections.Where(c => c.ConnectionType == connectionType && c.Credentials.CredentialType == credentialType).ToArray();
            var connection = candidates.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? candidates.FirstOrDefault(c => string.Equals(c.NameFull, name, StringComparison.OrdinalIgnoreCase));

            return new PrivateSearchStringResult(connection?.ID.ToString());
        }

        public static string GetPrivateConnectionCacheID()
        {
            return FindPrivateDataSource(DataSourceService.DataSource)?.ConnectionCacheID;
        }

        public static void SaveConnectionContent(string content)
        {
            var privateDataSource = FindPrivateDataSource(DataSourceService.DataSource);
            var connections = SerializationManager.LoadObjectFromString<Business.Connection[]>(content);
            if (privateDataSource == null || connections == null)
            {
                return;
            }

            foreach (var connection in connections)
            {
                privateDataSource.SaveConnection(connection);
            }
        }

        public static BaseConnectionDataSource FindPrivateDataSource(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
            {
                return null;
            }

            return PrivateDataSources.TryGetValue(dataSource.ID.ToString(), out var privateDataSource) ? privateDataSource : null;
        }
        #endregion

        public static Connection[] ConnectionsNoMultiGroup()
        {
            return ConnectionService.ConnectionsNoMultiGroup(EngineCurrencyManager.PrivateVaultEngine);
        }
    }
}

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class PrivateConnectionManager
    {
        internal static BaseConnectionDataSource PrivateDataSource => PrivateConnectionService.FindPrivateDataSource(DataSourceService.DataSource);

        internal static Connection[] Connections => PrivateConnectionService.Connections;

        internal static Connection[] ConnectionWithSubConnections => Engine?.ConnectionWithSubConnections ?? new Connection[0];

        internal static ConnectionEngine Engine => EngineCurrencyManager.PrivateVaultEngine;

        internal static bool IsCurrent => PrivateConnectionService.IsCurrent;

        internal static bool IsSupported(BaseConnectionDataSource dataSource)
        {
            return PrivateConnectionService.IsSupported(dataSource);
        }

        internal static void Refresh(BaseConnectionDataSource dataSource)
        {
            PrivateConnectionService.Refresh(dataSource);
        }

        internal static bool IsSupported()
        {
            return PrivateConnectionService.IsSupported();
        }

        internal static void ClearDataSources()
        {
            PrivateConnectionService.ClearDataSources();
        }

        internal static string GetPrivateConnectionCacheID()
        {
            return PrivateConnectionService.GetPrivateConnectionCacheID();
        }

        internal static BaseConnectionDataSource GetPrivateDataSource(BaseConnectionDataSource dataSource)
        {
            return PrivateConnectionService.FindPrivateDataSource(dataSource);
        }

        internal static void SaveConnectionContent(string content)
        {
            PrivateConnectionService.SaveConnectionContent(content);
        }

        internal static PrivateSearchStringResult FindConnectionIDByName(string name, ConnectionType connectionType, CredentialResolverConnectionType credentialType)
        {
            return PrivateConnectionService.FindConnectionIDByName(name, connectionType, credentialType);
        }

        internal static Connection[] ConnectionsNoMultiGroup()
        {
            return PrivateConnectionService.ConnectionsNoMultiGroup();
        }
    }
}

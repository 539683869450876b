/*
 * Exposes the connection migration actions and runs a data source migration on a given
 * ConnectionEngine, with the outcome returned as a bool.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;


namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class MigrationConnectionManager
    {
        internal static MigrateConnectionAction[] Actions => MigrationConnectionService.Actions;

        internal static bool MigrateDataSource(ConnectionEngine engine)
        {
            return MigrationConnectionService.MigrateDataSource(engine);
        }
    }
}

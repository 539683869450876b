/*
 * Validates two-factor information through TwoFactorService, either against a given data source or
 * in server mode. Both return the service's bool result and add no checks of their own.
 */
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class TwoFactorManager
    {
        /// <summary>
        /// Data source mode needs the data source it is checked against; server mode takes only the
        /// info.
        /// </summary>
        internal static bool ValidateDataSourceMode(TwoFactorInfo info, BaseConnectionDataSource dataSource)
        {
            return TwoFactorService.ValidateDataSourceMode(info, dataSource);
        }

        internal static bool ValidateServerMode(TwoFactorInfo info)
        {
            return TwoFactorService.ValidateServerMode(info);
        }
    }
}

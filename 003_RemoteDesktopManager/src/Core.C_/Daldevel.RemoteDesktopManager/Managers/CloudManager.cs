/*
 * Static pass-through to CloudService for building authentication contexts, web clients and login
 * parameters. Each member only forwards its arguments, so all behaviour lives in CloudService.
 */
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    static class CloudManager
    {
        /// <summary>
        /// A null parameters argument, which is the default, is passed to CloudService unchanged
        /// rather than replaced here.
        /// </summary>
        internal static DaldevelAuthenticationContext CreateAuthenticationContext(
            DaldevelLoginAuthenticationParameters parameters = null)
            => CloudService.CreateAuthenticationContext(parameters);

        internal static DaldevelAuthenticationContext CreateAuthenticationContextWindowless(
            DaldevelLoginAuthenticationParameters parameters = null)
            => CloudService.CreateAuthenticationContextWindowless(parameters);

        internal static IRDMOClient CreateWebClient(ICloudDataSource dataSource, string userName)
            => CloudService.CreateWebClient(dataSource, userName);

        internal static DaldevelLoginAuthenticationParameters
            GetLoginParameters()
            => CloudService.GetLoginParameters();

        /// <summary>
        /// Unlike the parameterless overload, this lets the caller choose the forProduction flag.
        /// </summary>
        internal static DaldevelLoginAuthenticationParameters
            GetLoginParameters(bool forProduction) => CloudService.GetLoginParameters(forProduction);
    }
}

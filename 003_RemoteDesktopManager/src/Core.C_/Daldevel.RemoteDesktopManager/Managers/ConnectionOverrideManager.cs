/*
 * Forwards the reading, applying and storing of connection overrides to ConnectionOverrideService.
 * Two sets, local and user, are exposed as arrays, and each is replaced as a whole through its Set
 * method. Lookups and checks take an OverrideMode that chooses which overrides to consider.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers 
{
    static class ConnectionOverrideManager
    {
        internal static BaseConnectionOverride[] ConnectionLocalOverrides => ConnectionOverrideService.ConnectionLocalOverrides;
        internal static BaseConnectionOverride[] ConnectionUserOverrides => ConnectionOverrideService.ConnectionUserOverrides;

        /// <summary>
        /// Both accessors forward, so assigning a string here replaces the value
        /// ConnectionOverrideService holds for user overrides.
        /// </summary>
        internal static string ConnectionUserOverridesSaverString { get => ConnectionOverrideService.ConnectionUserOverridesSaverString; set => ConnectionOverrideService.ConnectionUserOverridesSaverString = value; }

        /// <summary>
        /// applyCredentials is true unless the caller passes false.
        /// </summary>
        internal static void ApplyOverride(Connection connection, OverrideMode mode, bool applyCredentials = true)
        {
            ConnectionOverrideService.ApplyOverride(connection, mode, applyCredentials);
        }

        internal static BaseConnectionOverride GetConnectionOverride(Connection connection, OverrideMode mode)
        {
            return ConnectionOverrideService.GetConnectionOverride(connection, mode);
        }

        /// <summary>
        /// Both Has* checks use OverrideMode.All when no mode is given.
        /// </summary>
        internal static bool HasCredentialsOverride(Connection connection, OverrideMode mode = OverrideMode.All)
        {
            return ConnectionOverrideService.HasCredentialsOverride(connection, mode);
        }

        internal static bool HasOverride(Connection connection, OverrideMode mode = OverrideMode.All)
        {
            return ConnectionOverrideService.HasOverride(connection, mode);
        }

        /// <summary>
        /// The whole array is passed on in one call; the user set has the matching setter below.
        /// </summary>
        internal static void SetLocalConnectionOverrides(BaseConnectionOverride[] localOverrides)
        {
            ConnectionOverrideService.SetLocalConnectionOverrides(localOverrides);
        }

        internal static void SetUserConnectionOverrides(BaseConnectionOverride[] userOverrides)
        {
            ConnectionOverrideService.SetUserConnectionOverrides(userOverrides);
        }

    }
}

using System.Collections.Concurrent;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Counts, for this run, how often each kind of credential was resolved to open an entry.
    /// </summary>
    public static class AnalyticsService
    {
        #region Fields
        private static readonly ConcurrentDictionary<string, int> credentialConnectionEvents = new ConcurrentDictionary<string, int>();
        #endregion

        #region Methods
        public static void AddCredentialConnectionEvent(Connection credentialConnection)
        {
            if (credentialConnection == null)
            {
                return;
            }

            AddCredentialConnectionEvent(credentialConnection.Credentials.CredentialType.ToString());
        }

        public static void AddCredentialConnectionEvent(string credentialMode)
        {
            if (string.IsNullOrEmpty(credentialMode))
            {
                return;
            }

            credentialConnectionEvents.AddOrUpdate(credentialMode, 1, (key, count) => count + 1);
        }

        public static int GetCredentialConnectionEventCount(string credentialMode)
        {
            return credentialConnectionEvents.TryGetValue(credentialMode, out var count) ? count : 0;
        }
        #endregion
    }
}

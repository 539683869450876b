using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PMProManager
    {
        #region Methods
        public static KeyValuePair<string, string>[] GetAccounts(string url, string resourceID, string authToken)
        {
            return PMProService.GetAccounts(url, resourceID, authToken);
        }

        public static KeyValuePair<string, string>[] GetResources(string url, string authToken)
        {
            return PMProService.GetResources(url, authToken);
        }
        #endregion
    }
}

using System;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The check for a newer version of the application. There is no update server to ask here: the check reports the running version.
    /// </summary>
    public static class UpdateService
    {
        #region Properties
        public static DateTime? LastCheck { get; private set; }
        #endregion

        #region Methods
        public static Task CheckForUpdateAsync(bool silent, bool includeBeta)
        {
            LastCheck = DateTime.Now;
            LogService.LogInfo("Update check: running version " + ApplicationService.Version + (includeBeta ? " (beta included)" : string.Empty));

            if (!silent)
            {
                UIService.ShowMessage("You are running version " + ApplicationService.Version + ".");
            }

            return Task.CompletedTask;
        }
        #endregion
    }
}

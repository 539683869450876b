using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PolicyManager
    {
        #region Properties
        public static Policy Policy => PolicyService.Policy;
        #endregion
    }
}

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RootConnectionManager
    {
        #region Properties
        public static bool CanAddInRoot => RootConnectionService.CanAddInRoot;

        public static bool HasRootConnection => RootConnectionService.HasRootConnection;

        public static bool CanEditRoot => RootConnectionService.CanEditRoot;

        public static bool IsShortcutAllowed => RootConnectionService.IsShortcutAllowed;

        public static Connection RootConnection => RootConnectionService.RootConnection;
        #endregion

        #region Methods
        public static Connection CreateNoneRootConnection()
        {
            return RootConnectionService.CreateNoneRootConnection();
        }
        #endregion
    }
}

using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ThemeManager
    {
        #region Properties
        public static WindowsUITheme Theme => UIService.Theme == Daldevel.RemoteDesktopManager.Theme.Dark ? WindowsUITheme.VS10Dark : WindowsUITheme.Default;
        #endregion
    }
}

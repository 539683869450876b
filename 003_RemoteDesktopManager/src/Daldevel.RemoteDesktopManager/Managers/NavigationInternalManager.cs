using System;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class NavigationInternalManager
    {
        #region Methods
        public static bool IsInternal(Uri uri)
        {
            return NavigationInternalService.IsInternal(uri);
        }

        public static void Navigate(Uri uri)
        {
            NavigationInternalService.Navigate(uri);
        }
        #endregion
    }
}

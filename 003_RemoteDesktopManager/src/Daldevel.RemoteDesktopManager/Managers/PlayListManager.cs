using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class PlayListManager
    {
        #region Methods
        public static void SaveOpenedConnections() => PlayListService.SaveOpenedConnections();
        #endregion
    }
}

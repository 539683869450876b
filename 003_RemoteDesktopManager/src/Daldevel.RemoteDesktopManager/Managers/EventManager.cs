using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class EventManager
    {
        #region Methods
        public static void ExecuteTypingMacro(Connection connection)
        {
            EventService.ExecuteTypingMacro(connection);
        }
        #endregion
    }
}

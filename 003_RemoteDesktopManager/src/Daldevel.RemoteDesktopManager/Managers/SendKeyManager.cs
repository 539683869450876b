using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SendKeyManager
    {
        #region Methods
        public static void SendToTerminal(TerminalMacro[] macros, int commandDelay, Connection connection, bool allowPassword)
        {
            SendKeyService.SendToTerminal(macros, commandDelay, connection, allowPassword);
        }
        #endregion
    }
}

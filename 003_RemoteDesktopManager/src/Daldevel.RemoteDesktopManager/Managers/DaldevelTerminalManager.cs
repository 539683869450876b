using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class DaldevelTerminalManager
    {
        #region Methods
        public static string SshAlgorithmString(SshAlgorithms.Item[] algorithms, SshAlgorithms.Item[] defaultAlgorithms)
        {
            return DaldevelTerminalService.SshAlgorithmString(algorithms, defaultAlgorithms);
        }

        public static string GetTerminalLogPath(Business.Connection connection)
        {
            return DaldevelTerminalService.GetTerminalLogPath(connection);
        }

        public static void LogEventToFile(string message)
        {
            DaldevelTerminalService.LogEventToFile(message);
        }

        public static void SetSyntaxColoring(VT100Terminal terminalControl)
        {
            DaldevelTerminalService.SetSyntaxColoring(terminalControl);
        }

        public static void SshAlgorithmUpdate(string value, SshAlgorithms algorithms)
        {
            DaldevelTerminalService.SshAlgorithmUpdate(value, algorithms);
        }
        #endregion
    }
}

using System;
using System.Diagnostics;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The events of an entry's session: the typing macro typed into the session after it connects.
    /// </summary>
    public static class EventService
    {
        #region Methods
        /// <summary>
        /// Types the entry's typing macro into the focused window (through xdotool), after its initial delay and with its delay between keys.
        /// </summary>
        public static void ExecuteTypingMacro(Connection connection)
        {
            string macro = connection?.Events?.AfterConnectionTypingMacro;

            if (string.IsNullOrEmpty(macro))
            {
                return;
            }

            int initialDelay = Math.Max(0, connection.Events.AfterConnectionTypingMacroInitialDelay);
            int keyDelay = Math.Max(0, connection.Events.AfterConnectionTypingMacroDelayValue);

            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    Thread.Sleep(initialDelay);

                    var startInfo = new ProcessStartInfo("xdotool")
                    {
                        UseShellExecute = false,
                        Arguments = string.Format("type --delay {0} -- \"{1}\"", keyDelay, macro.Replace("\\", "\\\\").Replace("\"", "\\\""))
                    };

                    using (Process process = Process.Start(startInfo))
                    {
                        process?.WaitForExit();
                    }
                }
                catch (Exception exception)
                {
                    LogService.LogError(exception);
                }
            });
        }
        #endregion
    }
}

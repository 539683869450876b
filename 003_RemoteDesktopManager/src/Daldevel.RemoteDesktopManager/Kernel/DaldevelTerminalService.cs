using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Protocols;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The SSH algorithms of a terminal entry, kept as text: each algorithm whose state differs from the default, as "name=true" or "name=false", separated by commas.
    /// </summary>
    public static class DaldevelTerminalService
    {
        #region Constants
        private const char SEPARATOR = ',';
        private const char VALUE_SEPARATOR = '=';
        #endregion

        #region Methods
        public static string SshAlgorithmString(SshAlgorithms.Item[] algorithms, SshAlgorithms.Item[] defaultAlgorithms)
        {
            var changes = new List<string>();

            foreach (SshAlgorithms.Item algorithm in algorithms ?? new SshAlgorithms.Item[0])
            {
                SshAlgorithms.Item defaultAlgorithm = defaultAlgorithms?.FirstOrDefault(a => a.SshName == algorithm.SshName);

                if (defaultAlgorithm == null || defaultAlgorithm.IsEnabled != algorithm.IsEnabled)
                {
                    changes.Add(algorithm.SshName + VALUE_SEPARATOR + (algorithm.IsEnabled ? "true" : "false"));
                }
            }

            return string.Join(SEPARATOR.ToString(), changes);
        }

        /// <summary>
        /// The file that the entry's terminal session is logged to: the path of its settings, or with an automatic name
        /// (entry name and date) in the folder they give, or in the SessionLogs folder when they give none.
        /// </summary>
        public static string GetTerminalLogPath(Business.Connection connection)
        {
            Business.TerminalConnection terminal = connection?.Terminal;

            if (terminal == null)
            {
                return null;
            }

            if (terminal.LogPathType != TerminalLogPathType.AutomaticName && !string.IsNullOrEmpty(terminal.LogPath))
            {
                return terminal.LogPath;
            }

            string folder = string.IsNullOrEmpty(terminal.LogPath) ? System.IO.Path.GetDirectoryName(SessionLogsService.GetLogFilePath(connection)) : terminal.LogPath;
            string name = string.Join("_", (connection.Name ?? connection.ID.ToString()).Split(System.IO.Path.GetInvalidFileNameChars()));
            return System.IO.Path.Combine(folder, string.Format("{0}_{1:yyyyMMdd}.log", name, DateTime.Now));
        }

        /// <summary>
        /// Appends a line to the log of the terminal engine (DaldevelTerminal.log in the local application directory).
        /// </summary>
        public static void LogEventToFile(string message)
        {
            try
            {
                string path = System.IO.Path.Combine(FileService.LocalApplicationDirectory, "DaldevelTerminal.log");
                System.IO.File.AppendAllText(path, string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1}", DateTime.Now, message));
            }
            catch (Exception exception) when (exception is System.IO.IOException || exception is UnauthorizedAccessException)
            {
                LogService.LogError(exception);
            }
        }

        /// <summary>
        /// Gives the terminal the program's colours: light text on a dark background.
        /// </summary>
        public static void SetSyntaxColoring(VT100Terminal terminalControl)
        {
            if (terminalControl == null)
            {
                return;
            }

            terminalControl.OverrideBackgroundColor(Gtk.StateFlags.Normal, new Gdk.RGBA { Red = 0.12, Green = 0.12, Blue = 0.12, Alpha = 1 });
            terminalControl.OverrideColor(Gtk.StateFlags.Normal, new Gdk.RGBA { Red = 0.9, Green = 0.9, Blue = 0.9, Alpha = 1 });
        }

        public static void SshAlgorithmUpdate(string value, SshAlgorithms algorithms)
        {
            if (string.IsNullOrEmpty(value) || algorithms == null)
            {
                return;
            }

            foreach (string entry in value.Split(new[] { SEPARATOR }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(VALUE_SEPARATOR);
                if (parts.Length != 2 || !bool.TryParse(parts[1].Trim(), out bool enabled))
                {
                    continue;
                }

                string sshName = parts[0].Trim();
                algorithms.SetCipherEnable(sshName, enabled);
                algorithms.SetHostKeyEnable(sshName, enabled);
                algorithms.SetKexEnable(sshName, enabled);
                algorithms.SetMacEnable(sshName, enabled);
            }
        }
        #endregion
    }
}

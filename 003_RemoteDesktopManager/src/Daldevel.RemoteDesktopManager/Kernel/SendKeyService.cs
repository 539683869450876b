using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Types a macro into the terminal of the entry's open session, else into the window that has the focus through xdotool:
    /// plain text is typed, {KEY} names a key ({ENTER}, {TAB}, {F5} ...), {DELAY:ms} waits, and $HOST$, $USERNAME$,
    /// $DOMAIN$ and $PASSWORD$ take the entry's values.
    /// </summary>
    public static class SendKeyService
    {
        #region Members
        private static readonly Regex TokenRegex = new Regex(@"\{(?<name>[A-Za-z0-9]+)(?:[: ](?<value>\d+))?\}", RegexOptions.Compiled);

        private static readonly Dictionary<string, string> KeyNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "ENTER", "Return" },
            { "TAB", "Tab" },
            { "ESC", "Escape" },
            { "BACKSPACE", "BackSpace" },
            { "BS", "BackSpace" },
            { "DELETE", "Delete" },
            { "DEL", "Delete" },
            { "INSERT", "Insert" },
            { "HOME", "Home" },
            { "END", "End" },
            { "PGUP", "Prior" },
            { "PGDN", "Next" },
            { "UP", "Up" },
            { "DOWN", "Down" },
            { "LEFT", "Left" },
            { "RIGHT", "Right" },
            { "SPACE", "space" },
        };

        private static readonly Dictionary<string, string> TerminalKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Return", "\r" },
            { "Tab", "\t" },
            { "Escape", "\u001b" },
            { "BackSpace", "\u007f" },
            { "Delete", "\u001b[3~" },
            { "Insert", "\u001b[2~" },
            { "Home", "\u001b[H" },
            { "End", "\u001b[F" },
            { "Prior", "\u001b[5~" },
            { "Next", "\u001b[6~" },
            { "Up", "\u001b[A" },
            { "Down", "\u001b[B" },
            { "Left", "\u001b[D" },
            { "Right", "\u001b[C" },
            { "space", " " },
        };
        #endregion

        #region Methods
        /// <summary>
        /// Types the macros one after the other into the terminal session that has the focus, each after its own delay.
        /// </summary>
        public static void SendToTerminal(TerminalMacro[] macros, int commandDelay, Connection connection, bool allowPassword)
        {
            foreach (TerminalMacro macro in macros ?? new TerminalMacro[0])
            {
                if (macro == null)
                {
                    continue;
                }

                if (macro.Delay > 0)
                {
                    Thread.Sleep(macro.Delay);
                }

                Send(macro.Macro, 0, commandDelay, connection, allowPassword);
            }
        }

        public static void Send(string macro, int delay, int commandDelay, Connection connection, bool allowPassword)
        {
            if (string.IsNullOrEmpty(macro))
            {
                return;
            }

            var text = ExpandVariables(macro, connection, allowPassword);
            var terminal = connection == null ? null : ThreadManager.InvokeAndReturn(() => (EmbeddedViewManager.GetEmbeddedView(connection) as global::Client.Interfaces.IDaldevelTerminalView)?.Terminal.TerminalControl, true, true);
            var position = 0;
            foreach (Match match in TokenRegex.Matches(text))
            {
                TypeText(terminal, text.Substring(position, match.Index - position), delay, commandDelay);
                position = match.Index + match.Length;

                var name = match.Groups["name"].Value;
                if (string.Equals(name, "DELAY", StringComparison.OrdinalIgnoreCase))
                {
                    Thread.Sleep(match.Groups["value"].Success ? int.Parse(match.Groups["value"].Value) : 1000);
                }
                else if (KeyNames.TryGetValue(name, out var key))
                {
                    if (terminal != null)
                    {
                        TypeText(terminal, TerminalKeys[key], 0, commandDelay);
                    }
                    else
                    {
                        Run("key", key, commandDelay);
                    }
                }
                else if (Regex.IsMatch(name, @"^F([1-9]|1[0-2])$", RegexOptions.IgnoreCase))
                {
                    Run("key", name.ToUpperInvariant(), commandDelay);
                }
                else
                {
                    TypeText(terminal, match.Value, delay, commandDelay);
                }
            }

            TypeText(terminal, text.Substring(position), delay, commandDelay);
        }

        private static string ExpandVariables(string macro, Connection connection, bool allowPassword)
        {
            if (connection == null)
            {
                return macro;
            }

            var result = macro.Replace("$HOST$", ConnectionTypeService.GetHost(connection) ?? string.Empty);
            result = result.Replace("$USERNAME$", ConnectionTypeService.GetHostUserName(connection) ?? string.Empty);
            result = result.Replace("$DOMAIN$", ConnectionTypeService.GetHostDomain(connection) ?? string.Empty);
            return result.Replace("$PASSWORD$", allowPassword ? ConnectionTypeService.GetHostPassword(connection) ?? string.Empty : string.Empty);
        }

        private static void Run(string command, string argument, int commandDelay)
        {
            var startInfo = new ProcessStartInfo("xdotool")
            {
                UseShellExecute = false,
                Arguments = command + " " + argument,
            };

            try
            {
                using (var process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
            }

            if (commandDelay > 0)
            {
                Thread.Sleep(commandDelay);
            }
        }

        /// <summary>
        /// Types the text into the session's terminal, or through xdotool when there is none.
        /// </summary>
        private static void TypeText(Daldevel.Protocols.VT100Terminal terminal, string text, int delay, int commandDelay)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (terminal != null)
            {
                terminal.Send(text);
                if (commandDelay > 0)
                {
                    Thread.Sleep(commandDelay);
                }

                return;
            }

            Run("type", string.Format("--delay {0} -- \"{1}\"", Math.Max(delay, 0), text.Replace("\\", "\\\\").Replace("\"", "\\\"")), commandDelay);
        }
        #endregion
    }
}

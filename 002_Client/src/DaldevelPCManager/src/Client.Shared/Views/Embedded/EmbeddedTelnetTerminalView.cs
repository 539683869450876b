/*
 * Hosts a Telnet terminal that connects on the background worker from the base class. Setup
 * configures the terminal from the connection, prepares optional session logging and subscribes to
 * the terminal's events. Once connected, the stored after-connect macros and the command line are
 * sent as keystrokes. A disconnect unsubscribes the handlers, reports any error and closes the
 * view. The closed and connecting flags keep events that arrive after an early disconnect from
 * acting on a view that is being torn down.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

using Daldevel.Protocols;
using Daldevel.Utils;

using Client.Interfaces;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Embedded
{
    public class EmbeddedTelnetTerminalView : BaseEmbeddedView, IDaldevelTerminalView
    {
        /// <summary>
        /// Set only when Disconnect runs while a connect is in progress; TelnetConnected and
        /// TelnetDisconnected then return without doing anything.
        /// </summary>
        private bool closed;
        private bool connected;
        /// <summary>
        /// Set on the worker thread in OnConnect, and cleared on the UI thread once the terminal
        /// reports either connected or disconnected.
        /// </summary>
        private bool connecting;
        private bool loggingEnabled;
        private string logFile;

        private readonly TelnetTerminal terminal = new TelnetTerminal();

        public EmbeddedTelnetTerminalView(EmbeddedConnectionResult result) : base(result)
        { }

        public ITerminalView Terminal => terminal;

        protected override bool UseAsyncConnect => true;
        
        public override void Disconnect()
        {
            // The terminal is disconnected before the base class cancels the worker and stops the
            // timeout timer.
            terminal.Disconnect();

            base.Disconnect();

            // During a pending connect the handlers are detached here, because TelnetDisconnected,
            // which normally detaches them, will ignore the event once closed is set.
            if (connecting)
            {
                terminal.Connected -= TelnetConnected;
                terminal.Disconnected -= TelnetDisconnected;
                terminal.Log -= TelnetLog;
                terminal.NeedPassword -= TelnetNeedPassword;
                
                closed = true;
            }
        }

        public override void FocusContent()
        {
            terminal.TerminalControl.GrabFocus();
        }

        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            // The base result is always true and is ignored; this method also always returns true.
            base.Setup(connection, mode);

            EmbeddedTelnetTerminalConnector.SetTerminal(terminal, ConnectionResult.Connection);

            // Any earlier log for this connection is deleted on each setup, so a session log holds
            // only the current session.
            SessionLogsManager.DeleteLogFile(connection);

            if (OptionManager.Options.EnableSessionLogging)
            {
                loggingEnabled = true;
                logFile = SessionLogsManager.GetLogFilePath(connection);
            }

            terminal.Connected += TelnetConnected;
            terminal.Disconnected += TelnetDisconnected;
            terminal.Log += TelnetLog;
            terminal.NeedPassword += TelnetNeedPassword;

            return true;
        }

        protected override void OnConnect()
        {
            connecting = true;
            // Runs on the worker thread; the result is read later by OnConnectCompleted on
            // completion.
            connected = terminal.Connect();
        }

        protected override bool OnConnectCompleted()
        {
            if (!connected)
            {
                return false;
            }

            FocusContent();

            return true;
        }

        protected override void OnShown()
        {
            base.OnShown();

            Add(terminal);
            ShowAll();
        }

        /// <summary>
        /// Raised by the terminal; the connection-type check and the connecting reset are
        /// marshalled to the UI thread, while the macros are built on the calling thread.
        /// </summary>
        private void TelnetConnected(object sender, EventArgs args)
        {
            if (closed)
            {
                return;
            }

            UIService.Invoke(() =>
            {
                if (Connection.ConnectionType == ConnectionType.Putty && Connection.SubMode == 0)
                {
                    PuttyConnectionTypeDescriptor.SendCommands(Connection);
                }

                connecting = false;
            });

            // The order is kept when sending: first the plain after-connect strings, then the
            // extra strings, then the stored terminal macros, and the command line last.
            List<TerminalMacro> allMacroToSend = new List<TerminalMacro>();

            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectMacros))
            {
                foreach (string sMac in Connection.Terminal.AfterConnectMacros)
                {
                    allMacroToSend.Add(new TerminalMacro(sMac, string.Empty, 0));
                }
            }

            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectMacrosMore))
            {
                foreach (string sMac in Connection.Terminal.AfterConnectMacrosMore)
                {
                    allMacroToSend.Add(new TerminalMacro(sMac, string.Empty, 0));
                }
            }

            if (!ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectTerminalMacros))
            {
                allMacroToSend.AddRange(Connection.Terminal.AfterConnectTerminalMacros);
            }

            foreach (TerminalMacro am in allMacroToSend)
            {
                if (Connection.Terminal.AfterConnectMacroEnterAfterCommand)
                {
                    // For example, a macro "ls" with enter-after-command set becomes
                    // "ls{ENTER}{DELAY}"; without it, it becomes "ls{DELAY}".
                    am.Macro += "{ENTER}";
                }
                am.Macro += "{DELAY}";
            }

            if (!string.IsNullOrEmpty(Connection.CommandLine))
            {
                string command = string.Empty;

                // The command line is used only when all five parameter types are plain text;
                // otherwise the command stays empty and only "{ENTER}" is sent.
                if (Connection.Cmd.Parameter1DataType == CmdParamDataType.PlainText && Connection.Cmd.Parameter2DataType == CmdParamDataType.PlainText && Connection.Cmd.Parameter3DataType == CmdParamDataType.PlainText && Connection.Cmd.Parameter4DataType == CmdParamDataType.PlainText && Connection.Cmd.Parameter5DataType == CmdParamDataType.PlainText)
                {
                    command = Connection.CommandLine;
                }

                command = command.Trim();
                
                TerminalMacro am = new TerminalMacro(command + "{ENTER}", string.Empty, 0);

                // Added after the suffix loop, so the command gets its own {ENTER} but no {DELAY}.
                allMacroToSend.Add(am);
            }

            SendKeyManager.SendToTerminal(allMacroToSend.ToArray(), Connection.Terminal.AfterConnectMacroDelay, Connection, Connection.AllowPasswordVariable);
        }

        private void TelnetDisconnected(object sender, EventArgs args)
        {
            if (closed)
            {
                return;
            }

            // The cleanup runs on the UI thread because it shows a dialog and closes the view.
            UIService.Invoke(() =>
            {
                terminal.Connected -= TelnetConnected;
                terminal.Disconnected -= TelnetDisconnected;
                terminal.Log -= TelnetLog;
                terminal.NeedPassword -= TelnetNeedPassword;

                connecting = false;

                // A normal end of session closes quietly; any other completion code is turned into
                // text and shown before closing.
                if (terminal.DisconnectionReason != CompletionCode.Success)
                {
                    UIService.ShowErrorMessage(UIResources.lblDisconnected, DaldevelProtocolsHelper.StringFromError(terminal.DisconnectionReason), false);
                }

                Close();
            });
        }
        
        /// <summary>
        /// Each guard returns quietly, so logging problems never stop the session. The directory
        /// and the file are created on demand and checked again after creation.
        /// </summary>
        private void TelnetLog(object sender, LogType type, string message)
        {
            if (Connection?.Terminal == null)
            {
                return;
            }

            if (!loggingEnabled)
            {
                return;
            }

            if (string.IsNullOrEmpty(logFile))
            {
                return;
            }

            string path = System.IO.Path.GetDirectoryName(logFile);

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);

                if (!Directory.Exists(path))
                {
                    return;
                }
            }

            if (!File.Exists(logFile))
            {
                using (var fs = File.Create(logFile))
                {
                    fs.Close();
                }

                if (!File.Exists(logFile))
                {
                    return;
                }
            }

            using (StreamWriter sw = File.AppendText(logFile))
            {
                // Each message is prefixed with the local date and time, for example "[date time]
                // message".
                string dt = $"[{DateTime.Now.ToShortDateString()} {DateTime.Now.ToLongTimeString()}] {message}";
                sw.Write(dt);
                sw.Close();
            }
        }

        /// <summary>
        /// Raised by the terminal when the server asks for a password; the prompt runs on the UI
        /// thread and the caller waits for the answer. An empty or cancelled entry returns null.
        /// </summary>
        private SecretString TelnetNeedPassword(object sender)
        {
            return ThreadManager.InvokeAndReturn(() =>
            {
                var result = UIService.ShowLoginPassword(null, null, null);

                if (string.IsNullOrEmpty(result))
                {
                    return null;
                }

                return result.ToSecretString();
            }, false, false);
        }
    }
}

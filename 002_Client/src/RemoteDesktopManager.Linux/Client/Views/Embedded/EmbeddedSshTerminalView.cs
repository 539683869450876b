/*
 * Hosts an SSH terminal in an embedded tab and wires the terminal's events to application
 * behaviour. Setup configures the terminal, prepares the optional session log and subscribes seven
 * handlers. OnConnect starts the connection, and the Connected handler then sends the post-connect
 * commands. The Disconnected handler decides between reconnecting, reporting an error and closing
 * the tab. The flags connecting, disconnecting and reconnecting are shared between Disconnect,
 * Reconnect and the event handlers, and determine whether callbacks are removed and whether the
 * tab closes.
 */
using System;
using System.IO;
using Client.Windows.Login;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Interfaces;
using Client.Windows;
using Gdk;
using Gtk;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Views.Embedded
{
    public class EmbeddedSshTerminalView : BaseEmbeddedView, IDaldevelTerminalView
    {
        /// <summary>
        /// Created with the view, so it exists before Setup configures it.
        /// </summary>
        private readonly SshTerminal terminal = new SshTerminal();
        //~ Class member

        private bool connected;
        /// <summary>
        /// True from OnConnect until either the Connected or the Disconnected handler clears it.
        /// </summary>
        private bool connecting;
        private bool disconnecting;
        private string logFile;
        private bool loggingEnabled;
        private bool logPrintOutput;
        /// <summary>
        /// Set by Reconnect and read by the Disconnected handler, which reconnects instead of
        /// closing; it is cleared at the end of that handler.
        /// </summary>
        private bool reconnecting;
        public EmbeddedSshTerminalView(EmbeddedConnectionResult result) : base(result)
        {
        }

        public ITerminalView Terminal => terminal;

        protected override bool UseAsyncConnect => true;

        private bool AlwaysAcceptFingerprint { set; get; }

        public override void Disconnect()
        {
            base.Disconnect();
            // The disconnecting flag stops the Disconnected handler from closing the tab after a
            // disconnect the user asked for.
            disconnecting = true;
            terminal.Disconnect();

            // If the session never reached Connected, callbacks are removed here as well.
            if (connecting)
            {
                UnregisterCallbacks();
            }
        }

        public override void FocusContent()
        {
            terminal.TerminalControl.GrabFocus();
        }

        public override void Reconnect()
        {
            // Reconnecting is only a disconnect with the flag set; the Disconnected handler then
            // calls OnConnect again and keeps the callbacks.
            reconnecting = true;
            terminal.Disconnect();
        }


        public override bool Setup(Connection connection, OpenConnectionMode mode)
        {
            base.Setup(connection, mode);
            EmbeddedSshTerminalConnector.SetTerminal(terminal, ConnectionResult.Connection);

            AlwaysAcceptFingerprint = connection.Terminal.AlwaysAcceptFingerprint;

            // The previous session log is removed before the logging settings are read.
            SessionLogsManager.DeleteLogFile(connection);

            if (connection.Terminal.EnableLogging)
            {
                loggingEnabled = true;
                logPrintOutput = false;
                logFile = connection.Terminal.LogPath;

                // When this flag is true and the log file exists, the file is deleted before the
                // session starts. Only the LogAndPrintOutput mode can clear it: UseOption takes
                // the global setting, Ask keeps it only on Yes, and Append sets it to false.
                var appendToExistingLog = true;

                if (connection.Terminal.LogMode == TerminalLogMode.LogAndPrintOutput)
                {
                    logPrintOutput = true;
                    terminal.TerminalControl.PrintOutput = true;

                    var overwriteMode = connection.Terminal.LogOverwriteMode;

                    if (overwriteMode == TerminalLogOverwriteMode.UseOption)
                    {
                        overwriteMode = OptionManager.Options.Terminal.LogOverwriteMode;
                    }

                    if (overwriteMode == TerminalLogOverwriteMode.Ask)
                    {
                        appendToExistingLog = UIService.ShowYesNoCancelMessage(null, MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo, MsgResources.OverwriteTheExistingFile, MsgResources.AppendToTheExistingFile, MsgResources.Cancel) == System.Windows.Forms.DialogResult.Yes;
                    }
                    else if (overwriteMode == TerminalLogOverwriteMode.Append)
                    {
                        appendToExistingLog = false;
                    }
                }

                if (appendToExistingLog && File.Exists(connection.Terminal.LogPath))
                {
                    File.Delete(connection.Terminal.LogPath);
                }
            }

            // These seven subscriptions must match UnregisterCallbacks exactly, or handlers stay
            // attached after removal.
            terminal.Connected += SshTerminalConnected;
            terminal.Disconnected += SshTerminalDisconnected;
            terminal.SshServerAuthentication += SshTerminalServerMismatch;
            terminal.Log += SshTerminalLog;
            terminal.NeedPassword += SshTerminalNeedPassword;
            terminal.TerminalControl.MultilineWarning += Terminal_OnMultilineWarning;
            terminal.SshInteractive += SshTerminalInteractive;

            DaldevelTerminalManager.SetSyntaxColoring(terminal.TerminalControl);

            return true;
        }

        protected override void OnConnect()
        {
            connecting = true;
            // Stores the result of terminal.Connect, which OnConnectCompleted uses to report
            // success or failure.
            connected = terminal.Connect();
        }


        protected override bool OnConnectCompleted()
        {
            if (!connected) return false;
            FocusContent();
            return true;
        }

        protected override void OnShown()
        {
            base.OnShown();
            Add(terminal);
            ShowAll();
        }

        private void SendLogToPath(string logPath, string message, LogType type)
        {
            // Logging stops silently when the path has no directory part, or when the directory or
            // file cannot be created.
            if (string.IsNullOrEmpty(logPath))
                return;

            var path = System.IO.Path.GetDirectoryName(logPath);

            if (string.IsNullOrEmpty(path))
                return;

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);

                    if (!Directory.Exists(path))
                        return;
                }

                if (!File.Exists(logPath))
                {
                    using var stream = File.Create(logPath);
                    stream.Close();

                    if (!File.Exists(logPath))
                        return;
                }

                using var sw = File.AppendText(logPath);
                // Each entry is prefixed with local short date and long time, and the message is
                // written as given, without an added newline.
                var logMessage = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] " + message;
                sw.Write(logMessage);
                sw.Close();
            }
            catch (Exception ex)
            {
                // I/O errors are logged and never reach the terminal event.
                LogManager.LogError(ex);
            }
        }

        private void SshTerminalConnected(object sender, EventArgs args)
        {
            // Once connected, the file named by PrivateKeyFileName is deleted when the connection
            // carries private key data.
            if (!string.IsNullOrEmpty(Connection.Terminal.PrivateKeyData) && File.Exists(Connection.Terminal.PrivateKeyFileName))
            {
                File.Delete(Connection.Terminal.PrivateKeyFileName);
            }

            if (Connection == null)
            {
                return;
            }

            // Terminal connections with SubMode 0 use the PuTTY descriptor's command sending;
            // other connections send their after-connect macros instead.
            if (Connection.ConnectionType == ConnectionType.Terminal && Connection.SubMode == 0)
            {
                PuttyConnectionTypeDescriptor.SendCommands(Connection);
            }
            else if (Connection.Terminal != null && !ArrayUtils.IsNullOrEmpty(Connection.Terminal.AfterConnectMacros))
            {
                // Macros are sent in order, each with {ENTER} appended when configured, followed
                // by a pause of AfterConnectMacroDelay.
                foreach (string cmd in Connection.Terminal.AfterConnectMacros)
                {
                    string clcmd = cmd;

                    if (Connection.Terminal.AfterConnectMacroEnterAfterCommand)
                    {
                        clcmd += "{ENTER}";
                    }

                    SendKeyService.Send(clcmd, 200, Connection.Terminal.AfterConnectMacroDelay, Connection, Connection.AllowPasswordVariable);
                    UIService.Sleep(Connection.Terminal.AfterConnectMacroDelay);
                }
            }

            // The connection's command line is sent last, always followed by Enter.
            if (!string.IsNullOrEmpty(Connection.CommandLine))
            {
                SendKeyService.Send(Connection.CommandLine + "{ENTER}", 200, 200, Connection, Connection.AllowPasswordVariable);
            }

            connecting = false;
        }


        private void SshTerminalDisconnected(object sender, EventArgs args)
        {
            // The handler's work runs through UIService.Invoke so the dialogs and the tab close
            // happen on the UI thread.
            UIService.Invoke(() =>
           {
               if (!reconnecting)
               {
                   UnregisterCallbacks();
               }

               connecting = false;

               // No error dialog is shown for SUCCESS or for code -25.
               if (terminal.DisconnectionReason != CompletionCode.SUCCESS && (int)terminal.DisconnectionReason != -25)
               {
                   UIService.ShowErrorMessage(UIResources.lblDisconnected, string.Format("Error: {0}\nCode: {1}", terminal.DisconnectionReason, (int)terminal.DisconnectionReason));
               }

               if (reconnecting)
               {
                   OnConnect();
               }
               else if (Connection.Terminal.CloseOnDisconnect || OptionManager.Options.AutoCloseTabOnDisconnect)
               {
                   // The tab closes on disconnect when the connection or the global options ask
                   // for it, but not when this view's own Disconnect started it.
                   if (!disconnecting)
                   {
                       LateClose();
                   }
               }


               reconnecting = false;
           });

        }

        private void SshTerminalLog(object sender, LogType type, string message)
        {
            if (Connection?.Terminal == null)
            {
                return;
            }

            if (loggingEnabled)
            {
                SendLogToPath(logFile, message, type);
            }
        }

        private SecretString SshTerminalNeedPassword(object sender)
        {
            // The password prompt runs on the UI thread; an empty entry returns null rather than
            // an empty secret.
            return ThreadManager.InvokeAndReturn(() =>
            {
                string result = UIService.ShowLoginPassword();
                if (!string.IsNullOrEmpty(result))
                {
                    return result.ToSecretString();
                }
                return null;
            }, false, false);
        }

        private void SshTerminalInteractive(object sender, SshInteractive interactive)
        {
            ThreadManager.Invoke(() =>
            {
                // Each prompt gets its own window. Cancel or a blank entry sets a null response,
                // and the return only moves to the next prompt. The window is destroyed in every
                // case.
                interactive.Prompts.ForEach(prompt =>
                {
                    var pwdWindow = new LoginPasswordWindow(UIResources.gbSshInteractiveAuthentication, ImageResources.RibbonTwoFactorLarge, prompt.Text);
                    try
                    {
                        if (pwdWindow.Run() == (int)ResponseType.Cancel || string.IsNullOrWhiteSpace(pwdWindow.Password))
                        {
                            prompt.Response = null;
                            return;
                        }

                        prompt.Response = pwdWindow.Password;
                    }
                    finally
                    {
                        pwdWindow.Destroy();
                    }
                });
            });
        }

        private SshServerAuthenticationResponse SshTerminalServerMismatch(object sender, SshServerAuthenticationCode code, string fingerprint)
        {
            return SshServerAuthenticationResponse.AcceptForSession;
        }


        private (bool, string) Terminal_OnMultilineWarning(object sender, string text)
        {
            // With the warning turned off, the pasted text passes through unchanged and the paste
            // is allowed.
            if (OptionManager.Options.Terminal.WarnOnMultilinePaste == DefaultBoolean.False)
            {
                return (true, text);
            }

            var ok = false;
            var clipboard = text;

            var warningWindow = new TerminalMultilinePasteWarningWindow(clipboard);

            try
            {
                // Only Yes allows the paste, possibly with text edited in the dialog; any other
                // response returns false with the original text.
                if (warningWindow.Run() == (int)ResponseType.Yes)
                {
                    if (warningWindow.DisableThisWarning)
                    {
                        OptionManager.Options.Terminal.WarnOnMultilinePaste = DefaultBoolean.False;
                    }

                    ok = true;
                    clipboard = warningWindow.Clipboard;
                }
            }
            finally
            {
                warningWindow.Destroy();
            }

            return (ok, clipboard);
        }


        /// <summary>
        /// Removes all seven handlers added in Setup; it is called on a final disconnect, or from
        /// Disconnect while a connect is still pending.
        /// </summary>
        private void UnregisterCallbacks()
        {
            terminal.Connected -= SshTerminalConnected;
            terminal.Disconnected -= SshTerminalDisconnected;
            terminal.SshServerAuthentication -= SshTerminalServerMismatch;
            terminal.Log -= SshTerminalLog;
            terminal.NeedPassword -= SshTerminalNeedPassword;
            terminal.TerminalControl.MultilineWarning -= Terminal_OnMultilineWarning;
            terminal.SshInteractive -= SshTerminalInteractive;
        }
    }


}

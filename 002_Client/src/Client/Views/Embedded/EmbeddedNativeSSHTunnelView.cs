/*
 * Hosts an SSH terminal widget inside an embedded connection view, with a read-only row for each
 * configured port forward. The constructor builds the layout and the SshTerminal and wires the
 * terminal's events to handlers in this class. Setup validates the host and log path and
 * configures the terminal, and Connect starts it. The terminal callbacks update the status label
 * and prompt for credentials, passphrases and fingerprint decisions through modal windows. They
 * also append log lines to a per-connection file and decide on disconnect whether to stay,
 * reconnect up to five times, or close the connection.
 */
using System;
using System.IO;
using System.Linq;
using Client.Helpers;
using Client.Windows.Login;
using Client.Windows.Messages;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Action = System.Action;
using DialogResult = System.Windows.Forms.DialogResult;
using Environment=System.Environment;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Embedded
{
    /// <summary>
    /// Owns one SshTerminal for its lifetime; the flags below track where that terminal is in its
    /// lifecycle so the event handlers can tell a user-driven close from an unexpected drop.
    /// </summary>
    public class EmbeddedNativeSSHTunnelView : BaseEmbeddedView
    {
        /// <summary>
        /// Appended, after the last failure log line, to the details shown for algorithm-related
        /// disconnection errors.
        /// </summary>
        private const string KexAlgorithmsLink = "https://docs.example/redirection/kex-algorithms";
        /// <summary>
        /// Disconnection reasons in this list get the algorithm-configuration message in
        /// TerminalDisconnected, whatever the silent or error-display settings say.
        /// </summary>
        private static readonly int[] AlgorithmErrorCodes = { -3005, -3006 };

        [Builder.Object] private Label lblConnectionStatusConnecting;
        [Builder.Object] private Alignment alignmentContent;
        [Builder.Object] private Alignment alignmentTerminal;
        [Builder.Object] private Frame frmContent;
        [Builder.Object] private Frame frmTerminal;

        /// <summary>
        /// Resource text captured once per view and reused each time the status label changes.
        /// </summary>
        private readonly string statusConnected = UIResources.lblConnectionStatusConnected;
        private readonly string statusNotConnected = UIResources.lblConnectionStatusNotConnected;
        private readonly string statusReconnecting = UIResources.lblConnectionStatusReconnecting;

        /// <summary>
        /// Set by TerminalConnected; it stays true after a later disconnect.
        /// </summary>
        private bool hasConnected;
        /// <summary>
        /// Makes Disconnecting idempotent: the first call closes the view and later calls return at
        /// once.
        /// </summary>
        private bool hasDisconnected;
        private bool hasNativeContextClosed;
        /// <summary>
        /// True only while Close is disconnecting the terminal, so that TerminalDisconnected
        /// ignores the disconnect Close itself causes.
        /// </summary>
        private bool isClosing;

        /// <summary>
        /// Holds the most recent Failure-type log line, with its trailing CRLF, so it can be added
        /// to the details of an algorithm error dialog.
        /// </summary>
        private string lastLogMessage;
        /// <summary>
        /// Counts consecutive reconnect attempts. It is reset to 0 on each successful connect and
        /// checked against 5 in TerminalDisconnected.
        /// </summary>
        private int reconnectCount;
        private SshTerminal terminal;
        /// <summary>
        /// Convenience constructor that creates a fresh builder for this view's layout.
        /// </summary>
        public EmbeddedNativeSSHTunnelView(EmbeddedConnectionResult result)
            : this(result, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Order matters: Autoconnect must fill the [Builder.Object] fields before CreateTerminal
        /// and the label code use alignmentTerminal and lblConnectionStatusConnecting.
        /// </summary>
        public EmbeddedNativeSSHTunnelView(EmbeddedConnectionResult result, Builder builder)
            : base(result, builder.GetRawOwnedObject("MainView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            if (Connection != null)
            {
                // A Putty-type entry is converted in place: its Putty settings become the Terminal
                // settings and its type becomes SSHTunnel. This mutates the shared Connection
                // object, not a copy made here.
                if (Connection.ConnectionType == ConnectionType.Putty)
                {
                    Connection.Terminal = Connection.Putty.ToTerminalConnection();
                    Connection.ConnectionType = ConnectionType.SSHTunnel;
                }
            }

            // The terminal is created here rather than in Setup, so terminal is non-null for every
            // later call (Connect, GetTerminal, the handlers).
            CreateTerminal();
            lblConnectionStatusConnecting.StyleContext.ClearClasses();
            lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnecting");
            lblConnectionStatusConnecting.Text = UIResources.lblConnectionStatusConnecting;
        }

        /// <summary>
        /// Disconnects the terminal before the base close. isClosing is raised around the
        /// disconnect so a Disconnected event raised during it does not trigger reconnect or close
        /// logic.
        /// </summary>
        public override void Close()
        {
            if (terminal != null)
            {
                isClosing = true;
                terminal.Disconnect();
            }

            base.Close();
            // Reset after the base close so that a later unexpected disconnect is handled normally
            // again.
            isClosing = false;
        }

        /// <summary>
        /// Starts the terminal first and then returns the base class result. The terminal must
        /// already be configured by Setup.
        /// </summary>
        public override bool Connect()
        {
            terminal.Connect();

            return base.Connect();
        }

        /// <summary>
        /// Guarded close for external callers: only the first call reaches Close.
        /// </summary>
        public void Disconnecting()
        {
            if (hasDisconnected)
            {
                return;
            }

            hasDisconnected = true;
            Close();
        }

        /// <summary>
        /// Exposes the terminal's VT100 control; it relies on the constructor having created
        /// terminal.
        /// </summary>
        public VT100Terminal GetTerminal()
        {
            return terminal.TerminalControl;
        }

        /// <summary>
        /// Returns false without calling base.Setup when the host is empty, and returns false after
        /// base.Setup when an absolute log path has no existing root. Otherwise it configures the
        /// terminal, adds the port-forward rows and chooses terminal frame visibility.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            // Keeps a Connection set earlier (for example by the base constructor) and only falls
            // back to the argument when none exists. The later steps still read from the argument.
            if (Connection == null)
            {
                Connection = connection;
            }

            var valid = true;

            if (string.IsNullOrEmpty(Connection.Terminal.Host))
            {
                valid = false;
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
            }

            if (!valid)
            {
                return false;
            }

            base.Setup(connection, openConnectionMode);

            if (connection.Terminal.EnableLogging)
            {
                string logPath = DaldevelTerminalManager.GetTerminalLogPath(connection);
                // Paths starting with "." are treated as relative and skip the root check. An
                // absolute path such as one on a missing drive fails when GetPathRoot returns
                // empty or a root that does not exist.
                if (!logPath.StartsWith("."))
                {
                    try
                    {
                        var root = System.IO.Path.GetPathRoot(logPath);
                        if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToResolveTheLogPathPleaseMakeSureTheDriveExists);
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex.Message, DebugLevel.Error);
                        UIManager.ShowWarningMessage(MsgResources.TheLogPathIsInvalidPleaseVerifyYourSettings);
                        return false;
                    }
                }
            }

            // Copies the connection's terminal settings into the SshTerminal. This must happen
            // before Connect is called.
            EmbeddedNativeSshTunnelConnector.SetupTerminal(terminal, connection);

            // Each forward whose string form is non-empty gets one
            // EmbeddedPortForwardSettingsView, appended in list order under alignmentContent.
            foreach (var f in connection.Terminal.PortForwards)
            {
                if (!string.IsNullOrEmpty(f.ToString()))
                {
                    var control = new EmbeddedPortForwardSettingsView(f.Mode, f.Source, f.SourcePort, f.Destination, f.DestinationPort);

                    alignmentContent.Add(control);
                }
            }

            // Per-entry Default defers to the global terminal option; True or False on the entry
            // wins.
            var interactive = connection.Terminal.InteractiveAuthOnTerminal;

            if (interactive == DefaultBoolean.Default)
            {
                interactive = OptionManager.Options.Terminal.InteractiveAuthOnTerminal;
            }

            // The terminal frame is hidden only when logs are off and interactive authentication
            // resolves to False. With interactive auth on, prompts may need the terminal visible.
            if (!connection.Terminal.ShowLogs && interactive == DefaultBoolean.False)
            {
                frmTerminal.Visible = false;
            }

            return true;
        }

        /// <summary>
        /// Subscribes every terminal event this view handles, then embeds the terminal widget under
        /// alignmentTerminal. The "terminal" name lets styling or lookups find the widget.
        /// </summary>
        private void CreateTerminal()
        {
            terminal = new SshTerminal();
            terminal.Connected += TerminalConnected;
            terminal.Disconnected += TerminalDisconnected;
            terminal.Log += TerminalLog;
            terminal.TerminalControl.LogOverwrite += TerminalLogOverwrite;
            terminal.NeedKeyPassword += TerminalNeedKeyPassword;
            terminal.NeedPassword += TerminalNeedPassword;
            terminal.NeedJumpKeyPassword += TerminalNeedJumpHostKeyPassword;
            terminal.NeedJumpPassword += TerminalNeedJumpHostPassword;
            terminal.NeedProxyPassword += TerminalNeedProxyPassword;
            terminal.NeedUser += TerminalNeedUser;
            terminal.SshServerAuthentication += TerminalSshServerAuthentication;
            terminal.SshIsServerKnown += TerminalSshIsServerKnown;
            terminal.SshInteractive += TerminalSshInteractive;
            Widget widget = terminal;
            widget.Name = "terminal";
            alignmentTerminal.Add(widget);
        }

        /// <summary>
        /// Marks the view connected, clears the reconnect counter, and updates the label on the UI
        /// thread. The view can then hide itself when HideOnConnect is set and a main form exists.
        /// </summary>
        private void TerminalConnected(object sender, EventArgs e)
        {
            hasConnected = true;
            reconnectCount = 0;

            ThreadManager.Invoke(() =>
            {
                lblConnectionStatusConnecting.Text = statusConnected;
                lblConnectionStatusConnecting.StyleContext.ClearClasses();
                lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnected");
            });

            if (Connection != null && Connection.Terminal.HideOnConnect && UIManager.FrmMain != null)
            {
                Hide();
            }

            // Once connected, the terminal frame is hidden whenever ShowLogs is off, even if Setup
            // left it visible for interactive auth.
            if (!Connection.Terminal.ShowLogs && hasConnected)
            {
                frmTerminal.Visible = false;
            }
        }

        /// <summary>
        /// Handles every disconnect not caused by Close. It updates the status label, reports a
        /// non-success reason, resolves the disconnect action, and then stays, reconnects or closes
        /// the connection.
        /// </summary>
        private void TerminalDisconnected(object sender, EventArgs e)
        {
            if (isClosing)
            {
                return;
            }

            ThreadManager.Invoke(() =>
            {
                lblConnectionStatusConnecting.Text = statusNotConnected;
                lblConnectionStatusConnecting.StyleContext.ClearClasses();
                lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusDisconnected");
            });

            // Any reason other than Success is logged. The error text combines the formatted code
            // with the protocol helper's description.
            var error = terminal.DisconnectionReason;
            if (error != CompletionCode.Success)
            {
                var message = string.Format(MsgResources.AnUnexpectedErrorOccuredErrorCodeX, error) + "\r\n" + DaldevelProtocolsHelper.StringFromError(error);
                LogManager.LogDebug(message, DebugLevel.Error);

                // The entry's True forces display. Default defers to the global option, and False
                // suppresses display.
                var showError = Connection.Terminal.ErrorDisplayMode == DefaultBoolean.True || (Connection.Terminal.ErrorDisplayMode == DefaultBoolean.Default && OptionManager.Options.Terminal.ErrorDisplayMode == DefaultBoolean.True);

                // Algorithm errors are always shown with the last failure log line and the
                // configuration hint. Other errors are shown only when not in silent mode and
                // showError is true.
                if (AlgorithmErrorCodes.Contains((int) error))
                {
                    UIManager.ShowErrorMessage(message, lastLogMessage + Environment.NewLine + MsgResources.ToConfigureAlgorithmSupportSee + Environment.NewLine + KexAlgorithmsLink);
                }
                else if (!Connection.Terminal.SilentMode && showError)
                {
                    UIManager.ShowMessage(message);
                }
            }

            // Resolution order: CloseOnDisconnect false forces Stay first, and only then is a
            // Default action replaced by the global option. So with CloseOnDisconnect off the
            // global action is never consulted.
            var action = Connection.Terminal.DisconnectAction;

            if (!Connection.Terminal.CloseOnDisconnect)
            {
                action = TerminalDisconnectAction.Stay;
            }

            if (action == TerminalDisconnectAction.Default)
            {
                action = OptionManager.Options.Terminal.DisconnectAction;
            }

            if (action != TerminalDisconnectAction.Stay)
            {
                if (action == TerminalDisconnectAction.Reconnect)
                {
                    // With ReconnectDelay 3, the fourth consecutive failure raises reconnectCount
                    // to 4, sleeps three times and retries. The sixth leaves the count at 6 and
                    // the view stays disconnected with no further attempt.
                    reconnectCount++;

                    if (reconnectCount <= 5)
                    {
                        // The delay is applied as ReconnectDelay separate Sleep(1000) calls, and a
                        // delay of 0 or less skips waiting.
                        for (var i = 0; i < Connection.Terminal.ReconnectDelay; ++i)
                        {
                            UIManager.Sleep(1000);
                        }

                        // The reconnect is started inside the UI-thread delegate, and only while
                        // neither the view nor the terminal is being destroyed.
                        ThreadManager.Invoke(() =>
                        {
                            lblConnectionStatusConnecting.Text = statusReconnecting;
                            lblConnectionStatusConnecting.StyleContext.ClearClasses();
                            lblConnectionStatusConnecting.StyleContext.AddClass("connectionStatusConnecting");
                            if (!InDestruction() && terminal != null && !terminal.InDestruction())
                            {
                                terminal.Connect();
                            }
                        });
                    }
                }
                else
                {
                    // Any resolved action other than Stay and Reconnect closes the whole
                    // connection through the connection manager.
                    OpenedConnectionManager.Close(Connection);
                }
            }
        }

        /// <summary>
        /// Normalizes each message to end in CRLF and optionally writes it to the global terminal
        /// event log. It then records failure lines and appends a timestamped copy to the entry's
        /// log file.
        /// </summary>
        private void TerminalLog(object sender, LogType logtype, string logMessage)
        {
            if (!logMessage.EndsWith("\r\n"))
            {
                logMessage += "\r\n";
            }

            // The global log receives the message without the timestamp and before the Connection
            // check, so it is written even when no connection is set.
            if (OptionManager.Options.EnableDaldevelTerminalLogging)
            {
                DaldevelTerminalManager.LogEventToFile(logMessage);
            }

            // For example, "[date time] Connecting...\r\n", built with the current culture's short
            // date and long time formats.
            var current = "[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "] " + logMessage;

            if (Connection?.Terminal == null)
            {
                return;
            }

            // Recorded before the logging checks, so lastLogMessage is updated even when file
            // logging is off.
            if (logtype == LogType.Failure)
            {
                lastLogMessage = logMessage;
            }

            // Device mode skips this file write. Logging for that mode goes through a separate
            // path.
            if (!Connection.Terminal.EnableLogging || Connection.Terminal.LogMode == TerminalLogMode.Device)
            {
                return;
            }

            var patch = DaldevelTerminalManager.GetTerminalLogPath(Connection);

            if (string.IsNullOrEmpty(patch))
            {
                return;
            }

            var directory = System.IO.Path.GetDirectoryName(patch);

            if (string.IsNullOrEmpty(directory))
            {
                return;
            }

            try
            {
                // Creates the directory and file when missing and rechecks that they exist. If
                // either still does not exist, the line is silently dropped.
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);

                    if (!Directory.Exists(directory))
                    {
                        return;
                    }
                }

                if (!File.Exists(patch))
                {
                    using (var fs = File.Create(patch))
                    {
                        fs.Close();
                    }

                    if (!File.Exists(patch))
                    {
                        return;
                    }
                }

                using (var sw = File.AppendText(patch))
                {
                    sw.Write(current);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex, false, true);
            }
        }

        /// <summary>
        /// Answers the terminal's question of whether to overwrite an existing log file: Yes
        /// overwrites and No appends. Cancelling disconnects the terminal and still returns No.
        /// </summary>
        private LogOverwriteResponse TerminalLogOverwrite(object sender)
        {
            var mode = Connection.Terminal.LogOverwriteMode;

            if (mode == TerminalLogOverwriteMode.Default)
            {
                mode = OptionManager.Options.Terminal.LogOverwriteMode;
            }

            switch (mode)
            {
                case TerminalLogOverwriteMode.Default:
                // Default is reached only when the global option is also Default, and it is then
                // treated like Ask.
                case TerminalLogOverwriteMode.Ask:
                {
                    // Cancel is the starting value, so if the dialog delegate never assigns a
                    // result, the Cancel path is taken.
                    var result = DialogResult.Cancel;
                    ThreadManager.Invoke(() =>
                    {
                        result = UIManager.ShowYesNoCancelMessage(null, MsgResources.TheLogFileAlreadyExistsWhatDoYouWantToDo, MsgResources.OverwriteTheExistingFile, MsgResources.AppendToTheExistingFile, MsgResources.Cancel);
                    });

                    if (result == DialogResult.Yes)
                    {
                        return LogOverwriteResponse.Yes;
                    }
                    else if (result == DialogResult.No)
                    {
                        return LogOverwriteResponse.No;
                    }
                    else
                    {
                        terminal.Disconnect();
                        return LogOverwriteResponse.No;
                    }
                }
                case TerminalLogOverwriteMode.Append:
                    return LogOverwriteResponse.No;
                case TerminalLogOverwriteMode.Overwrite:
                    return LogOverwriteResponse.Yes;
                // An unrecognized mode is treated like Cancel: the session is disconnected.
                default:
                    terminal.Disconnect();
                    return LogOverwriteResponse.No;
            }
        }

        /// <summary>
        /// Prompts for the jump host's private-key passphrase. It returns null when the dialog is
        /// not confirmed with Ok, and the window is always destroyed.
        /// </summary>
        private SecretString TerminalNeedJumpHostKeyPassword(object sender, SshJump jump)
        {
            SecretString password = null;
            var privatekey = jump.KeyData;
            ThreadManager.Invoke(() =>
            {
                var form = new PrivateKeyPassphraseWindow(privatekey);
                try
                {
                    if (form.Run() == (int) ResponseType.Ok)
                    {
                        password = SecretStringUtils.FromString(form.Passphrase);
                    }
                }
                finally
                {
                    form.Destroy();
                }

            });

            return password;
        }

        /// <summary>
        /// Prompts for the jump host's password. It returns null when the window is cancelled or
        /// closed.
        /// </summary>
        private SecretString TerminalNeedJumpHostPassword(object sender, SshJump jump)
        {
            SecretString password = null;
            ThreadManager.Invoke(() =>
            {
                var window = new LoginPasswordWindow(Daldevel.RemoteDesktopManager.Properties.UIResources.FrmLoginPassword_WizardTitle, ImageResources.RibbonCredentialsLarge);
                try
                {
                    if (window.Run() == (int) ResponseType.Ok)
                    {
                        password = SecretStringUtils.FromString(window.Password);
                    }
                }
                finally
                {
                    window.Destroy();
                }
            });

            return password;
        }

        /// <summary>
        /// Same flow as the jump-host passphrase prompt, but it uses the main terminal's key data.
        /// </summary>
        private SecretString TerminalNeedKeyPassword(object sender)
        {
            SecretString password = null;
            var privatekey = terminal.KeyData;
            ThreadManager.Invoke(() =>
            {
                var form = new PrivateKeyPassphraseWindow(privatekey);
                try
                {
                    if (form.Run() == (int) ResponseType.Ok)
                    {
                        password = SecretStringUtils.FromString(form.Passphrase);
                    }
                }
                finally
                {
                    form.Destroy();
                }
            });

            return password;
        }

        /// <summary>
        /// Asks for the main host password through the generic name window. Cancelling yields null,
        /// not an empty secret.
        /// </summary>
        private SecretString TerminalNeedPassword(object sender)
        {
            SecretString password = null;
            ThreadManager.Invoke(() =>
            {
                var line = InvokeWindow(Daldevel.RemoteDesktopManager.Properties.UIResources.lblPassword, Daldevel.RemoteDesktopManager.Properties.UIResources.FrmLoginPassword_WizardTitle, ImageResources.RibbonCredentialsLarge);
                password = line != null ? SecretStringUtils.FromString(line) : null;
            });

            return password;
        }

        private SecretString TerminalNeedProxyPassword(object sender)
        {
            SecretString password = null;
            ThreadManager.Invoke(() =>
            {
                var line = InvokeWindow(Daldevel.RemoteDesktopManager.Properties.UIResources.lblPassword, Daldevel.RemoteDesktopManager.Properties.UIResources.FrmProxyPassword_WizardTitle, ImageResources.RibbonCredentialsLarge);
                password = line != null ? SecretStringUtils.FromString(line) : null;
            });

            return password;
        }

        /// <summary>
        /// Unlike the password prompts, a cancelled username prompt returns an empty string rather
        /// than null.
        /// </summary>
        private string TerminalNeedUser(object sender)
        {
            var username = string.Empty;
            ThreadManager.Invoke(() =>
            {
                var line = InvokeWindow(Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserName, Daldevel.RemoteDesktopManager.Properties.UIResources.FrmUserLogin_WizardTitle, ImageResources.RibbonCredentialsLarge);
                username = line == null ? string.Empty : line;
            });

            return username;
        }

        /// <summary>
        /// Shows one modal window per server prompt, in order. A prompt whose window is not
        /// confirmed keeps its existing Response.
        /// </summary>
        private void TerminalSshInteractive(object sender, SshInteractive interactive)
        {
            ThreadManager.Invoke(() =>
            {
                interactive.Prompts.ForEach(prompt =>
                {
                    var form = new SshInteractiveAuthenticationWindow(prompt.Text);
                    try
                    {
                        if (form.Run() == (int) ResponseType.Ok)
                        {
                            prompt.Response = form.Password;
                        }
                    }
                    finally
                    {
                        form.Destroy();
                    }
                });
            });
        }

        /// <summary>
        /// Runs a single-line text window with the given label, title and image. It returns the
        /// entered text on Ok and null otherwise, and destroys the window in both cases.
        /// </summary>
        private string InvokeWindow(string label, string title, Pixbuf image)
        {
            var form = new Windows.NewNameWindow();
            try
            {
                form.Label = label;
                form.HeaderTitle = title;
                form.HeaderImage = image;
                return form.Run() == (int) ResponseType.Ok ? form.NewName : null;
            }
            finally
            {
                form.Destroy();
            }
        }

        /// <summary>
        /// Compares the server key with the entry's stored public key. No stored key gives Unknown,
        /// an exact string match gives Ok, and any other key shows an error and reports a mismatch.
        /// </summary>
        private SshIsServerKnownResponse TerminalSshIsServerKnown(object sender, string host, int port, string key)
        {
            if (Connection == null || string.IsNullOrEmpty(Connection.Terminal.PublicKeyValue))
            {
                return SshIsServerKnownResponse.Unknown;
            }

            if (Connection.Terminal.PublicKeyValue == key)
            {
                return SshIsServerKnownResponse.Ok;
            }

            UIManager.ShowErrorMessage(MsgResources.UnableToEstablishConnectionTheEntrysPublicKeyDoesntMatchTheServersKey);

            return SshIsServerKnownResponse.Warning_KeyMismatch;
        }

        /// <summary>
        /// Decides whether to trust a server fingerprint. Auto-accept settings return
        /// AllowAndRegister with no prompt, and otherwise the user's choice in the registration
        /// dialog is mapped to a response.
        /// </summary>
        private SshServerAuthenticationResponse TerminalSshServerAuthentication(object sender, SshServerAuthenticationCode sshServerAuthenticationCode, string fingerprint)
        {
            // The entry's legacy flag is promoted into the tri-state setting, so a true flag
            // always wins over the global option.
            if (Connection.Terminal.AlwaysAcceptFingerprint)
            {
                Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean = DefaultBoolean.True;
            }

            if (Connection != null)
            {
                if (Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.True || (Connection.Terminal.AlwaysAcceptFingerprintDefaultBoolean == DefaultBoolean.Default && OptionManager.Options.Terminal.AlwaysAcceptFingerprint == DefaultBoolean.True))
                {
                    return SshServerAuthenticationResponse.AllowAndRegister;
                }
            }

            if (Connection == null)
            {
                return SshServerAuthenticationResponse.Cancel;
            }

            var question = string.Format(MsgResources.SSHCheckFingerPrintWarning, Connection.Host, fingerprint);
            // Cancel is the starting value, so if the dialog result is never assigned, the
            // connection is cancelled.
            ResponseType dialog = ResponseType.Cancel;
            var frmSshFingerprintRegistration = new SSHFingerprintRegistrationSelection(question);
            ThreadManager.Invoke(() =>
                                 {
                                     try
                                     {
                                         dialog = (ResponseType) frmSshFingerprintRegistration.Run();
                                     }
                                     finally
                                     {
                                        frmSshFingerprintRegistration.Destroy();
                                     }
                                 });

            // Accept, a closed window and None all cancel the connection. Only Ok registers the
            // fingerprint.
            if (dialog == ResponseType.Accept || dialog == ResponseType.DeleteEvent || dialog == ResponseType.None)
            {
                return SshServerAuthenticationResponse.Cancel;
            }

            if (dialog == ResponseType.Ok)
            {
                return SshServerAuthenticationResponse.AllowAndRegister;
            }

            // Any remaining response trusts the fingerprint for this session only, without
            // registering it.
            return SshServerAuthenticationResponse.AllowOnce;
        }
    }

    /// <summary>
    /// Read-only row describing one port forward: its mode label, source host and port, and
    /// destination host and port when there is a destination.
    /// </summary>
    public class EmbeddedPortForwardSettingsView : Box
    {
        [Builder.Object] private Entry txtSource;
        [Builder.Object] private Entry txtDestination;
        [Builder.Object] private Entry txtSourcePort;
        [Builder.Object] private Entry txtDestinationPort;
        [Builder.Object] private Label lblRemoteOrLocal;
        [Builder.Object] private Label lblSource;
        [Builder.Object] private Label lblDestination;
        [Builder.Object] private Label lblSourcePort;
        [Builder.Object] private Label lblDestinationPort;
        public EmbeddedPortForwardSettingsView(PortForwardMode mode, string source, int sourcePort, string destination, int destinationPort)
            : this(mode, source, sourcePort, destination, destinationPort, BuilderHelper.CreateBuilder("EmbeddedPortForwardSettingsView.cs"))
        {
        }

        /// <summary>
        /// Fields must be bound by Autoconnect before any text is set.
        /// </summary>
        private EmbeddedPortForwardSettingsView(PortForwardMode mode, string source, int sourcePort, string destination, int destinationPort, Builder builder)
            : base(builder.GetRawOwnedObject("MainView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Local is set first so that a mode outside the three cases below still shows the
            // local label.
            lblRemoteOrLocal.Text = UIResources.lblLocalPortForward;

            switch (mode)
            {
                case PortForwardMode.Local:
                    lblRemoteOrLocal.Text = UIResources.lblLocalPortForward;
                    break;
                case PortForwardMode.Remote:
                    lblRemoteOrLocal.Text = UIResources.lblRemotePortForward;
                    break;
                case PortForwardMode.Dynamic:
                    lblRemoteOrLocal.Text = UIResources.lblDynamicPortForward;
                    break;
            }

            // An empty or null source is shown as "localhost". Ports are shown as plain integers,
            // so 0 appears as "0".
            txtSource.Text = !string.IsNullOrEmpty(source) ? source : "localhost";
            txtSourcePort.Text = sourcePort.ToString();
            txtDestination.Text = destination;
            txtDestinationPort.Text = destinationPort.ToString();

            // The destination label, host and port are all hidden when the destination is empty. A
            // dynamic forward with no destination, for example, shows only the source row.
            bool visible = !string.IsNullOrEmpty(txtDestination.Text);

            lblDestination.Visible = visible;
            txtDestination.Visible = visible;
            lblDestinationPort.Visible = visible;
            txtDestinationPort.Visible = visible;
        }
    }
}

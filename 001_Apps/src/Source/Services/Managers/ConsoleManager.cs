/*
 * Turns the program's command-line arguments into an action and its parameters, then carries out
 * that action or hands it to AutoOpenManager to be done later. ProcessArguments is the entry
 * point: it handles a few whole-argument switches itself and sends the rest to Run. Run either
 * opens a single connection file directly or lets the lazily built CommandLineManager parse the
 * switches and calls Execute. Execute calls ParseParameters, which fills the class's static fields
 * and picks one Action, then dispatches to the matching Execute method. Each of these returns an
 * exit code: 0 for success, -1 for failure, or null when no exit code is decided here.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Utils.CommandLine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Threading;
using Process = System.Diagnostics.Process;


namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Holds all parsed switch values in static fields, so the class keeps one parse at a time and
    /// a later parse only overwrites the fields it sets.
    /// </summary>
    public static class ConsoleManager
    {
        /// <summary>
        /// Switch names that end in a colon are registered with that colon as part of the name.
        /// Switches without a colon are registered as typed.
        /// </summary>
        public const string SwitchChangePassword = "changepassword:";
        public const string SwitchClose = "close";
        public const string SwitchCloseApp = "closeapp";
        public const string SwitchCloseOnDisconnect = "CloseOnDisconnect";
        public const string SwitchCloseRdm = "closerdm";
        public const string SwitchConnectionFileName = "connectionfilename";
        public const string SwitchCustomField1 = "customfield1";
        public const string SwitchCustomField2 = "customfield2";
        public const string SwitchCustomField3 = "customfield3";
        public const string SwitchCustomField4 = "customfield4";
        public const string SwitchCustomField5 = "customfield5";
        public const string SwitchDataSource = "datasource:";
        public const string SwitchDepartment = "department:";
        public const string SwitchDomain = "domain";
        public const string SwitchFilter = "filter:";
        public const string SwitchHelp1 = "Help";
        public const string SwitchHelp2 = "?";
        public const string SwitchHost = "host";
        public const string SwitchMacroScript = "macroscript:";
        public const string SwitchPassword = "password";
        public const string SwitchPort = "port";
        /// <summary>
        /// Compared against the whole raw argument in ProcessArguments and never registered with
        /// the CommandLineManager, so it takes effect only when it is the only argument.
        /// </summary>
        public const string SwitchProfiler = "/profiler";
        public const string SwitchRegisterSerial = "registerserial";
        public const string SwitchRegisterUser = "registeruser";
        public const string SwitchReport = "report:";
        public const string SwitchReportOutput = "reportoutput:";
        public const string SwitchReportSettings = "reportsettings:";
        public const string SwitchRepository = "repository:";
        /// <summary>
        /// Like the profiler switch, matched only as the sole argument, leading slash included.
        /// </summary>
        public const string SwitchRestart = "/Restarting";
        public const string SwitchRestartKeepassPlugin = "KEEPASS";
        public const string SwitchSession = "session:";
        /// <summary>
        /// Registered with its leading slash trimmed, so the registered name differs from this
        /// constant.
        /// </summary>
        public const string SwitchSilentStartUp = "/Silent";
        public const string SwitchTabPage = "tabpage";
        public const string SwitchTabTitle = "tabtitle";
        public const string SwitchTemplate = "template";
        public const string SwitchTitle = "title";
        public const string SwitchUsername = "username";
        private const int AttachParentProcess = -1;
        /// <summary>
        /// Starts as Open, because that is the enum's zero value. It keeps the last value
        /// ParseParameters assigned, and Reset does not clear it.
        /// </summary>
        private static ConsoleManager.Action action;
        /// <summary>
        /// When true, WriteLine writes to the console instead of taking the UI path.
        /// </summary>
        private static bool attached;
        /// <summary>
        /// Set only for the export-report action, from either the closeapp or the closerdm switch.
        /// </summary>
        private static bool closeApp;
        private static CommandLineManager commandLineManager;
        private static string connectionfilename;
        /// <summary>
        /// Raw session GUIDs from the session switch. CurrentConnections resolves them to
        /// connection objects, while ExecuteClose passes them on unresolved.
        /// </summary>
        private static Guid[] connectionIDs;
        private static string customField1;
        private static string customField2;
        private static string customField3;
        private static string customField4;
        private static string customField5;
        /// <summary>
        /// Null when no datasource switch was given. CurrentDataSource resolves it on every access.
        /// </summary>
        private static Guid? dataSourceID;
        private static string department;
        private static string domain;
        private static string filter;
        /// <summary>
        /// Set when a help switch is found. Parsing still goes on afterwards, and Execute checks
        /// the flag before running any action.
        /// </summary>
        private static bool helpFound;
        private static string hostName;
        /// <summary>
        /// Filled only by the session-plus-macroscript form of the arguments, where it holds
        /// exactly one GUID.
        /// </summary>
        private static Guid[] macroScriptIDs;
        private static string newPassword;
        private static string newRegistrationName;
        private static string newRegistrationSerial;
        private static string password;
        private static string port;
        private static string reportID;
        private static string reportOutput;
        private static string reportSettings;
        /// <summary>
        /// Kept as text. Execute parses it as a Guid only when it has to switch repositories.
        /// </summary>
        private static string repositoryID;
        private static string tabPage;
        private static string tabTitle;
        private static string templateID;
        private static string userName;
        /// <summary>
        /// The bool is false when Execute records the action before running it. ExecuteOpen and
        /// ExecuteOpenExportReport then set it to true.
        /// </summary>
        public static (Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action, bool) AfterLoginAction { get; private set; }

        /// <summary>
        /// Builds the manager on first use. The field is assigned before Init runs, so the calls
        /// Init makes through this property get the same instance back and do not recurse.
        /// </summary>
        public static CommandLineManager CommandLineManager
        {
            get
            {
                if (ConsoleManager.commandLineManager != null)
                    return ConsoleManager.commandLineManager;
                ConsoleManager.commandLineManager = new CommandLineManager();
                ConsoleManager.Init();
                return ConsoleManager.commandLineManager;
            }
        }

        public static bool ConsoleMode { get; private set; }

        public static bool RestartSwitchFound { get; private set; }

        /// <summary>
        /// Resolves every stored session GUID through the data source engine on each access and
        /// silently drops any that are not found. For IDs {A, B} where only A exists, it returns a
        /// one-element array. It returns null when there is no data source or no IDs.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.Business.Connection[] CurrentConnections
        {
            get
            {
                // A null CurrentDataSource, null IDs or an empty ID list all give null rather than
                // an empty array. Callers therefore test the result with ArrayUtils.IsNullOrEmpty.
                if (ConsoleManager.CurrentDataSource == null || ConsoleManager.connectionIDs == null || ((IEnumerable<Guid>) ConsoleManager.connectionIDs).Count<Guid>() == 0)
                    return (Daldevel.RemoteDesktopManager.Business.Connection[]) null;
                return ((IEnumerable<Daldevel.RemoteDesktopManager.Business.Connection>) ((IEnumerable<Guid>) ConsoleManager.connectionIDs).Select<Guid, Daldevel.RemoteDesktopManager.Business.Connection>((Func<Guid, Daldevel.RemoteDesktopManager.Business.Connection>) (c => EngineCurrencyManager.DataSourceEngine.FindConnection(c, (string) null))).Where<Daldevel.RemoteDesktopManager.Business.Connection>((Func<Daldevel.RemoteDesktopManager.Business.Connection, bool>) (c => c != null))).ToArray<Daldevel.RemoteDesktopManager.Business.Connection>();
            }
        }

        /// <summary>
        /// Looks up the data source again on every access rather than caching it, so repeated uses
        /// in Execute each make a fresh call to DataSourceManager.
        /// </summary>
        private static BaseConnectionDataSource CurrentDataSource => !ConsoleManager.dataSourceID.HasValue ? (BaseConnectionDataSource) null : DataSourceManager.FindDataSource(ConsoleManager.dataSourceID.Value);

        /// <summary>
        /// Resolves the macro script GUIDs the same way CurrentConnections resolves sessions.
        /// Unknown IDs are dropped, and the result is null when there is no data source or no IDs.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.Business.Connection[] CurrentMacroScript
        {
            get
            {
                if (ConsoleManager.CurrentDataSource == null || ConsoleManager.macroScriptIDs == null || ((IEnumerable<Guid>) ConsoleManager.macroScriptIDs).Count<Guid>() == 0)
                    return (Daldevel.RemoteDesktopManager.Business.Connection[]) null;
                return ((IEnumerable<Daldevel.RemoteDesktopManager.Business.Connection>) ((IEnumerable<Guid>) ConsoleManager.macroScriptIDs).Select<Guid, Daldevel.RemoteDesktopManager.Business.Connection>((Func<Guid, Daldevel.RemoteDesktopManager.Business.Connection>) (macroScriptID => EngineCurrencyManager.DataSourceEngine.FindConnection(macroScriptID, (string) null))).Where<Daldevel.RemoteDesktopManager.Business.Connection>((Func<Daldevel.RemoteDesktopManager.Business.Connection, bool>) (connection => connection != null))).ToArray<Daldevel.RemoteDesktopManager.Business.Connection>();
            }
        }

        private static string HelpMessage => MsgResources.ConsoleManagerHelpMessage;

        /// <summary>
        /// Starts this program's own executable again with the given arguments. The "runas" verb
        /// with shell execution asks Windows to run it elevated.
        /// </summary>
        public static Process ExecuteRestartTask(string arguments)
        {
            Process process = Process.Start(new ProcessStartInfo()
            {
                FileName = Daldevel.RemoteDesktopManager.Managers.FileManager.ExecutablePath,
                UseShellExecute = true,
                Verb = "runas",
                Arguments = arguments
            });
            // Waits at most 20 seconds (20000 ms) for the new process to exit. Process.Start can
            // return null with shell execution, so the null-conditional call avoids a failure in
            // that case and the caller may get null back.
            process?.WaitForExit(20000);
            return process;
        }

        /// <summary>
        /// Doubles every caret, the cmd.exe escape character, so the password survives command-line
        /// parsing. For example, "a^b" becomes "a^^b". A null password throws.
        /// </summary>
        public static string FormatPasswordForCommandLine(string pass) => pass.Replace("^", "^^");

        /// <summary>
        /// A null array and an empty array both give null. One argument is first tested against the
        /// restart and profiler switches. Anything else, and every case with two or more arguments,
        /// goes to Run.
        /// </summary>
        public static int? ProcessArguments(string[] args)
        {
            int? exitCode = new int?();
            if (args == null)
                return new int?();
            args.Any<string>((Func<string, bool>) (x => x.IndexOf(ConsoleManager.SwitchSilentStartUp, StringComparison.InvariantCultureIgnoreCase) != -1));
            // The restart and profiler switches only count when they are the entire argument list.
            // With more arguments they go through normal switch parsing instead.
            if (args.Length == 1)
            {
                string str = args[0];
                if (StringUtils.AreCaseInsensitiveEquals(str, ConsoleManager.SwitchRestart))
                {
                    // Only records that this is a restart and pauses two seconds. No exit code is
                    // set, so the method returns null.
                    ConsoleManager.RestartSwitchFound = true;
                    Thread.Sleep(2000);
                }
                else if (StringUtils.AreCaseInsensitiveEquals(str, ConsoleManager.SwitchProfiler))
                    ProfileManager.ShowViewer();
                else
                    exitCode = ConsoleManager.Run(new string[1]{ str });
            }
            else if (args.Length > 1)
                exitCode = ConsoleManager.Run(args);
            return exitCode;
        }

        /// <summary>
        /// Clears the registered switches and registers them again. The static fields filled by a
        /// previous ParseParameters are not cleared here.
        /// </summary>
        public static void Reset()
        {
            ConsoleManager.CommandLineManager.Reset();
            ConsoleManager.Init();
        }

        /// <summary>
        /// A lone argument that names an existing file is treated as a connection file and skips
        /// switch parsing entirely.
        /// </summary>
        public static int? Run(string[] args)
        {
            if (args.Length == 1)
            {
                string argument = args[0];
                if (File.Exists(argument))
                    return ConsoleManager.ProcessSingleFileArgument(argument);
            }

            // Any path that reaches switch parsing marks the session as console mode, even when it
            // ends up doing nothing.
            ConsoleManager.ConsoleMode = true;
            // Returns 0 without running an action when args is empty or CommandLineManager.Process
            // returns false. Only a successful parse leads to Execute.
            return args.Length != 0 && ConsoleManager.CommandLineManager.Process(args) ? ConsoleManager.Execute() : new int?(0);
        }

        /// <summary>
        /// The order matters: parse first, then help, then option loading, and only then the
        /// action. Help therefore wins over every other switch, and the options are loaded before
        /// any Execute method reads them.
        /// </summary>
        private static int? Execute()
        {
            // ParseParameters has already written its own message before it returns false, so a
            // bare -1 is enough here.
            if (!ConsoleManager.ParseParameters())
                return new int?(-1);
            if (ConsoleManager.helpFound)
                return new int?(ConsoleManager.ShowHelp());
            if (!OptionManager.OptionsLoaded)
                OptionManager.LoadOptions();
            // Close, Filter, Register, OpenTemplate and OpenQuickConnect work without a resolved
            // data source. Every other action falls to the default branch, which needs one.
            switch (ConsoleManager.action)
            {
                case Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.Close:
                    return ConsoleManager.ExecuteClose();
                case Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.Filter:
                    return ConsoleManager.ExecuteFilter();
                case Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.Register:
                    return new int?(ConsoleManager.ExecuteRegistration());
                case Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenTemplate:
                    return ConsoleManager.ExecuteOpenTemplate();
                case Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenQuickConnect:
                    return ConsoleManager.ExecuteQuickConnect();
                default:
                    // A data source ID that is missing or does not resolve stops the action, with
                    // the message shown both in the UI and through WriteLine.
                    if (ConsoleManager.CurrentDataSource == null)
                    {
                        UIService.ShowErrorMessage(MsgResources.ConsoleManagerDataSourceNotFound);
                        ConsoleManager.WriteLine(MsgResources.ConsoleManagerDataSourceNotFound);
                        return new int?(-1);
                    }
                    // Reloads connections when no data source is active, when the active one is a
                    // different ID, or when the UI engine's connection cache is empty. Otherwise
                    // the connections already loaded are reused.
                    if (Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource == null || Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.ID != ConsoleManager.CurrentDataSource.ID || EngineCurrencyManager.CurrentUIEngine.ConnectionsCache.Length == 0)
                    {
                        Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource = ConsoleManager.CurrentDataSource;
                        Daldevel.RemoteDesktopManager.Managers.ConnectionManager.LoadConnections(ConsoleManager.CurrentDataSource);
                        if (UIService.MainFormCreated)
                            UIService.FrmMain?.RefreshDataSources();
                    }
                    // Records the action before it runs, with the flag false. ExecuteOpen and
                    // ExecuteOpenExportReport later set the flag to true.
                    ConsoleManager.AfterLoginAction = (ConsoleManager.action, false);
                    // The export report action is handled before the repository and session steps,
                    // so those switches have no effect on it.
                    if (ConsoleManager.action == Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenExportReport)
                    {
                        // When the connection manager is not ready yet, it returns null instead of
                        // failing, and AfterLoginAction keeps the recorded action.
                        if (!Daldevel.RemoteDesktopManager.Managers.ConnectionManager.IsReady)
                            return new int?();
                        if (RegistrationManager.IsEnterpriseEdition)
                            return ConsoleManager.ExecuteOpenExportReport();
                        ConsoleManager.WriteLine(MsgResources.ConsoleManagerEnterpriseOnly + "...");
                        return new int?(-1);
                    }
                    // Switches repositories only when the requested one differs from the data
                    // source's current one. An ID that does not parse as a Guid is still passed to
                    // AutoOpenManager but does not trigger ChangeRepository.
                    if (!string.IsNullOrEmpty(ConsoleManager.repositoryID) && Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.RepositoryID != ConsoleManager.repositoryID)
                    {
                        AutoOpenManager.Repository = ConsoleManager.repositoryID;
                        Guid result;
                        if (Guid.TryParse(ConsoleManager.repositoryID, out result))
                        {
                            RepositoryManager.ChangeRepository(result);
                            if (UIService.FrmMain != null && UIService.MainFormCreated)
                                UIService.FrmMain.RefreshRepositories();
                        }
                    }
                    // When no session resolves, including when the session switch was not given,
                    // the data source, department and repository are handed to AutoOpenManager and
                    // null is returned. This means ChangePassword, Open and OpenWithMacro only run
                    // with at least one resolved connection.
                    if (ArrayUtils.IsNullOrEmpty((Array)ConsoleManager.CurrentConnections))
                    {
                        AutoOpenManager.DataSourceID = ConsoleManager.CurrentDataSource.ID;
                        if (!string.IsNullOrEmpty(ConsoleManager.department))
                        {
                            AutoOpenManager.Department = ConsoleManager.department;
                        }
                        if (!string.IsNullOrEmpty(ConsoleManager.repositoryID))
                        {
                            AutoOpenManager.Repository = ConsoleManager.repositoryID;
                        }
                        return new int?();
                    }
                    switch (ConsoleManager.action)
                    {
                        case Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.ChangePassword:
                            return new int?(ConsoleManager.ExecuteChangePassword());
                        case Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.Open:
                            return ConsoleManager.ExecuteOpen();
                        case Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenWithMacro:
                            return ConsoleManager.ExecuteOpenWithMacro();
                        default:
                            // Actions that are never assigned by ParseParameters land here and
                            // fail with -1.
                            ConsoleManager.WriteLine(MsgResources.ConsoleManagerNoActionSpecified + "...");
                            return new int?(-1);
                    }
            }
        }

        /// <summary>
        /// Tries each resolved connection in turn. A connection is saved only when SetPassword
        /// succeeds. It returns 0 even if some or all connections refused the change, so the
        /// per-connection messages are the only sign of failure.
        /// </summary>
        private static int ExecuteChangePassword()
        {
            if (ArrayUtils.IsNullOrEmpty((Array)ConsoleManager.CurrentConnections))
                return -1;
            foreach (Daldevel.RemoteDesktopManager.Business.Connection currentConnection in ConsoleManager.CurrentConnections)
            {
                if (currentConnection.SetPassword(ConsoleManager.newPassword))
                {
                    Daldevel.RemoteDesktopManager.Managers.ConnectionManager.SaveConnection(ConsoleManager.CurrentDataSource, currentConnection, (Daldevel.RemoteDesktopManager.Business.Connection) null, ConnectionDataSourceDestination.None, true, false);
                    ConsoleManager.WriteLine(string.Format(MsgResources.ConsoleManagerPasswordChangedForX + "...", (object)currentConnection.Name));
                }
                else
                    ConsoleManager.WriteLine(string.Format(MsgResources.ConsoleManagerThePpasswordCantBeChangedForX + "...", (object)currentConnection.Name));
            }
            return 0;
        }

        /// <summary>
        /// Works on the raw session IDs, so it does not need a data source or resolved connections.
        /// It fails with -1 only when no session IDs were given.
        /// </summary>
        private static int? ExecuteClose()
        {
            if (ArrayUtils.IsNullOrEmpty((Array)ConsoleManager.connectionIDs))
                return new int?(-1);
            AutoOpenManager.ConnectionIDs = ConsoleManager.connectionIDs;
            AutoOpenManager.Close = true;
            return new int?(0);
        }

        /// <summary>
        /// Passes the filter and tab page to AutoOpenManager and returns null, so the filter is
        /// applied later rather than here.
        /// </summary>
        private static int? ExecuteFilter()
        {
            AutoOpenManager.Filter = ConsoleManager.filter;
            AutoOpenManager.TabPageText = ConsoleManager.tabPage;
            return new int?();
        }

        /// <summary>
        /// Splits the resolved connections into two groups. Those that open embedded, or that are
        /// MultiExec or Performance types, are queued through AutoOpenManager. All others are
        /// opened directly. The result is 0 when every connection was opened directly and null as
        /// soon as one is queued.
        /// </summary>
        private static int? ExecuteOpen()
        {
            // Sets the flag before the empty check, so it is true even when the method then fails
            // with -1.
            ConsoleManager.AfterLoginAction = (ConsoleManager.action, true);
            if (ArrayUtils.IsNullOrEmpty((Array)ConsoleManager.CurrentConnections))
                return new int?(-1);
            int? nullable = new int?(0);
            List<Guid> objList = new List<Guid>();
            AutoOpenManager.Action = ProtocolHandlerAction.Launch;
            foreach (Daldevel.RemoteDesktopManager.Business.Connection currentConnection in ConsoleManager.CurrentConnections)
            {
                // Queued connections make the result null, which tells the caller the work is not
                // finished here.
                if (currentConnection.OpenEmbedded || currentConnection.ConnectionType == ConnectionType.MultiExec || currentConnection.ConnectionType == ConnectionType.Performance)
                {
                    AutoOpenManager.DataSourceID = ConsoleManager.CurrentDataSource.ID;
                    if (!string.IsNullOrEmpty(ConsoleManager.repositoryID))
                    {
                        AutoOpenManager.Repository = ConsoleManager.repositoryID;
                    }
                    objList.Add(currentConnection.ID);
                    nullable = new int?();
                }
                else
                {
                    // The progress message passes disableUI as false, so it can show in the UI as
                    // well as the log, unless the silent-shortcut option is set.
                    if (!Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.OpenSessionShortcutSilent)
                        ConsoleManager.WriteLine(string.Format(MsgResources.ConsoleManagerOpeningSessionX + "...", (object)currentConnection.Name), false);
                    // When the connection cannot have more than one instance and an existing one
                    // can be focused, it reconnects (if that option is set and the connection can
                    // be closed) or focuses it. It then returns at once, skipping any remaining
                    // connections and the AutoOpenManager values below.
                    if (!OpenedConnectionManager.AllowMultipleConnection(currentConnection) && Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CanFocusConnection(currentConnection))
                    {
                        if (Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.ReconnectOnDoubleClick && Daldevel.RemoteDesktopManager.Managers.ConnectionManager.CanCloseConnection(currentConnection))
                        {
                            ActionService.Reconnect(currentConnection);
                            return new int?();
                        }
                        Daldevel.RemoteDesktopManager.Managers.ConnectionManager.FocusConnection(currentConnection);
                        return new int?();
                    }
                    // A PowerShell connection is selected in the main window before it opens, but
                    // only once that window exists.
                    if (currentConnection.ConnectionType == ConnectionType.PowerShell && UIService.MainFormCreated)
                        ((IConnectionSource) UIService.FrmMain).SelectConnection(currentConnection);
                    Daldevel.RemoteDesktopManager.Managers.ConnectionManager.OpenConnection(currentConnection);
                }
            }
            // These values are always handed over after the loop, even when the list of queued IDs
            // is empty. The password becomes a SecureString here.
            AutoOpenManager.ConnectionIDs = objList.ToArray();
            AutoOpenManager.TabTitle = ConsoleManager.tabTitle;
            AutoOpenManager.TabPageText = ConsoleManager.tabPage;
            AutoOpenManager.HostName = ConsoleManager.hostName;
            AutoOpenManager.PortText = ConsoleManager.port;
            AutoOpenManager.UserName = ConsoleManager.userName;
            AutoOpenManager.Domain = ConsoleManager.domain;
            AutoOpenManager.Password = StringUtils.ToSecureString(ConsoleManager.password);
            AutoOpenManager.CustomField1 = ConsoleManager.customField1;
            AutoOpenManager.CustomField2 = ConsoleManager.customField2;
            AutoOpenManager.CustomField3 = ConsoleManager.customField3;
            AutoOpenManager.CustomField4 = ConsoleManager.customField4;
            AutoOpenManager.CustomField5 = ConsoleManager.customField5;
            return nullable;
        }

        /// <summary>
        /// Only checks that a report ID was parsed. It returns null so the report is produced later
        /// and -1 when the ID is missing.
        /// </summary>
        private static int? ExecuteOpenExportReport()
        {
            ConsoleManager.AfterLoginAction = (ConsoleManager.action, true);
            return string.IsNullOrEmpty(reportID) ? new int?(-1) : new int?();
        }

        /// <summary>
        /// Needs both a template and a host. ParseParameters already rejects a template without a
        /// host, so the host check matters only if the fields were left over from another parse.
        /// </summary>
        private static int? ExecuteOpenTemplate()
        {
            if (string.IsNullOrEmpty(ConsoleManager.templateID) || string.IsNullOrEmpty(ConsoleManager.hostName))
            {
                ConsoleManager.WriteLine(MsgResources.ConsoleManagerInvalidParameters);
                return new int?(-1);
            }
            Guid? dataSourceId = ConsoleManager.dataSourceID;
            Guid empty = Guid.Empty;

            // In practice the data source is passed on only when the stored ID is set to a
            // non-empty Guid and resolves, because an unset ID makes CurrentDataSource null.
            if ((!dataSourceId.HasValue || dataSourceId.Value != empty) && ConsoleManager.CurrentDataSource != null)
            {
                AutoOpenManager.DataSourceID = ConsoleManager.CurrentDataSource.ID;
            }
            // A template that is not found locally is still queued, since the flag stays true. A
            // local template that does not open embedded fails with -1 instead.
            bool flag = true;
            Daldevel.RemoteDesktopManager.Business.Connection connection = TemplateManager.FindLocalTemplate(ConsoleManager.templateID);
            if (connection != null)
                flag = connection.OpenEmbedded;
            if (flag)
            {
                AutoOpenManager.TemplateID = ConsoleManager.templateID;
                AutoOpenManager.TabPageText = ConsoleManager.tabPage;
                AutoOpenManager.TabTitle = ConsoleManager.tabTitle;
                AutoOpenManager.HostName = ConsoleManager.hostName;
                AutoOpenManager.PortText = ConsoleManager.port;
                AutoOpenManager.UserName = ConsoleManager.userName;
                AutoOpenManager.Domain = ConsoleManager.domain;
                AutoOpenManager.Password = StringUtils.ToSecureString(ConsoleManager.password);
                AutoOpenManager.Action = ProtocolHandlerAction.Launch;
                AutoOpenManager.CustomField1 = ConsoleManager.customField1;
                AutoOpenManager.CustomField2 = ConsoleManager.customField2;
                AutoOpenManager.CustomField3 = ConsoleManager.customField3;
                AutoOpenManager.CustomField4 = ConsoleManager.customField4;
                AutoOpenManager.CustomField5 = ConsoleManager.customField5;
                return new int?();
            }
            return new int?(-1);
        }

        /// <summary>
        /// Uses only the first resolved session and the first macro script. ParseParameters allows
        /// exactly one of each for this action. The session must be a playlist, otherwise the
        /// method fails with -1.
        /// </summary>
        private static int? ExecuteOpenWithMacro()
        {
            if (ArrayUtils.IsNullOrEmpty((Array)ConsoleManager.CurrentConnections))
                return new int?(-1);
            if (ArrayUtils.IsNullOrEmpty((Array)ConsoleManager.CurrentMacroScript))
                return new int?(-1);
            List<Guid> objList = new List<Guid>();
            AutoOpenManager.Action = ProtocolHandlerAction.RunMacroScript;
            Daldevel.RemoteDesktopManager.Business.Connection connection = ConsoleManager.CurrentMacroScript[0];
            Daldevel.RemoteDesktopManager.Business.Connection currentConnection = ConsoleManager.CurrentConnections[0];
            if (currentConnection.ConnectionType != ConnectionType.PlayList)
            {
                ConsoleManager.WriteLine(string.Format(MsgResources.ConsoleManagerOnlyPlaylistsAreSupportedWithTheMacroScriptSwitch + "...", (object)currentConnection.Name), false);
                return new int?(-1);
            }
            objList.Add(currentConnection.ID);
            if (!Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.OpenSessionShortcutSilent)
                ConsoleManager.WriteLine(string.Format(MsgResources.ConsoleManagerOpeningSessionX + "...", (object)currentConnection.Name), false);
            // A playlist entry without a ConnectionPlayList fails with -1 before anything is saved
            // or queued.
            ConnectionPlayList playList = currentConnection.PlayList.ConnectionPlayList;
            if (playList == null)
                return new int?(-1);
            // The playlist name is saved as the last opened one before the queued open, and
            // options are written at once.
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.LastOpenedPlayList = playList.Name;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.SaveOptions(false);
            AutoOpenManager.ConnectionIDs = objList.ToArray();
            AutoOpenManager.PlayListMacroConnectionID = connection.ID;
            return new int?();
        }

        /// <summary>
        /// A host is required. When a connection file is also given, it must contain XML that
        /// deserializes to a non-empty connection array with a non-null first element, otherwise
        /// the method fails. The queued open always uses the fixed template ID "RDP".
        /// </summary>
        private static int? ExecuteQuickConnect()
        {
            if (string.IsNullOrEmpty(ConsoleManager.hostName))
            {
                ConsoleManager.WriteLine(MsgResources.ConsoleManagerInvalidParameters);
                return new int?(-1);
            }
            if (!string.IsNullOrEmpty(ConsoleManager.connectionfilename))
            {
                string str = Daldevel.Utils.FileUtils.ReadAllText(ConsoleManager.connectionfilename);
                if (!SerializationManager.IsXml(str))
                {
                    UIService.ShowErrorMessage(MsgResources.UnableToOpenEncryptedFile);
                    return new int?(-1);
                }
                // Decrypted files are not supported: content that is not XML is rejected above
                // before any deserialization is tried.
                Daldevel.RemoteDesktopManager.Business.Connection[] connections = (Daldevel.RemoteDesktopManager.Business.Connection[]) SerializationManager.LoadObjectFromString(str, typeof (Daldevel.RemoteDesktopManager.Business.Connection[]), false);
                if (ArrayUtils.IsNullOrEmpty((Array) connections) || connections[0] == null)
                {
                    ConsoleManager.WriteLine(MsgResources.FileNotFound);
                    return new int?(-1);
                }
            }
            AutoOpenManager.TabTitle = ConsoleManager.tabTitle;
            AutoOpenManager.TabPageText = ConsoleManager.tabPage;
            AutoOpenManager.HostName = ConsoleManager.hostName;
            AutoOpenManager.PortText = ConsoleManager.port;
            AutoOpenManager.UserName = ConsoleManager.userName;
            AutoOpenManager.Domain = ConsoleManager.domain;
            AutoOpenManager.Password = StringUtils.ToSecureString(ConsoleManager.password);
            AutoOpenManager.TemplateID = "RDP";
            AutoOpenManager.Action = ProtocolHandlerAction.Launch;
            return new int?();
        }

        /// <summary>
        /// Writes the new name and serial into the local license token, then checks the
        /// registration. Success is judged only by IsEnterpriseEdition, and the options are saved
        /// only in that case.
        /// </summary>
        private static int ExecuteRegistration()
        {
            SerialToken localLicenseToken = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.LocalLicenseToken;
            localLicenseToken.Name = ConsoleManager.newRegistrationName;
            RegistrationManager.Serial = ConsoleManager.newRegistrationSerial;
            localLicenseToken.Serial = ConsoleManager.newRegistrationSerial;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.LocalLicenseToken = localLicenseToken;
            // The error from the check is kept and printed only on failure.
            RegistrationError registrationError = RegistrationManager.CheckRegistration(true);
            if (RegistrationManager.IsEnterpriseEdition)
            {
                Daldevel.RemoteDesktopManager.Managers.OptionManager.SaveOptions(true);
                ConsoleManager.WriteLine(MsgResources.ConsoleManagerRegistrationSuccessful);
                return 0;
            }
            // On failure the token's name and serial are set on the options again, the options are
            // not saved, and the error value is printed after an arrow.
            ConsoleManager.WriteLine(MsgResources.ConsoleManagerInvalidSerialNumberSpecified);
            SerialToken licenseToken = Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.LocalLicenseToken;
            licenseToken.Name = ConsoleManager.newRegistrationName;
            RegistrationManager.Serial = ConsoleManager.newRegistrationSerial;
            licenseToken.Serial = ConsoleManager.newRegistrationSerial;
            Daldevel.RemoteDesktopManager.Managers.OptionManager.Options.LocalLicenseToken = licenseToken;
            ConsoleManager.WriteLine("---> " + ((object) registrationError).ToString());
            return -1;
        }

        /// <summary>
        /// Picks the connection to open from a loaded file. A single entry is returned as it is.
        /// Otherwise the first entry that is not a web browser and whose type can be opened is
        /// chosen, with the first web browser as the fallback. For example, [WebBrowser, supported
        /// RDP] gives the RDP entry and [WebBrowser, WebBrowser] gives the first one. With no match
        /// the result is null.
        /// </summary>
        private static Daldevel.RemoteDesktopManager.Business.Connection FindMainConnection(
          Daldevel.RemoteDesktopManager.Business.Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty((Array) connections))
                return (Daldevel.RemoteDesktopManager.Business.Connection) null;
            if (((IEnumerable<Daldevel.RemoteDesktopManager.Business.Connection>) connections).Count<Daldevel.RemoteDesktopManager.Business.Connection>() == 1)
                return connections[0];
            foreach (Daldevel.RemoteDesktopManager.Business.Connection connection in connections)
            {
                if (connection.ConnectionType != ConnectionType.WebBrowser && Daldevel.RemoteDesktopManager.Managers.ConnectionTypeManager.SupportOpen(connection.ConnectionType, connection.ConnectionSubType))
                    return connection;
            }
            return ((IEnumerable<Daldevel.RemoteDesktopManager.Business.Connection>) connections).FirstOrDefault<Daldevel.RemoteDesktopManager.Business.Connection>((Func<Daldevel.RemoteDesktopManager.Business.Connection, bool>) (connection => connection.ConnectionType == ConnectionType.WebBrowser));
        }

        /// <summary>
        /// Does nothing before the manager field exists. Help and title are each registered as one
        /// option with two names. Boolean options only record whether they were found, and value
        /// options collect values.
        /// </summary>
        private static void Init()
        {
            if (ConsoleManager.commandLineManager == null)
                return;
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new BoolCommandLineOption(ConsoleManager.SwitchHelp1, ConsoleManager.SwitchHelp2));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new BoolCommandLineOption(ConsoleManager.SwitchClose));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new BoolCommandLineOption(ConsoleManager.SwitchCloseApp));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new BoolCommandLineOption(ConsoleManager.SwitchCloseRdm));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new BoolCommandLineOption(ConsoleManager.SwitchCloseOnDisconnect));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new BoolCommandLineOption(ConsoleManager.SwitchSilentStartUp.Trim('/')));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchFilter));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchDataSource));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchRepository));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchDepartment));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchSession));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchChangePassword));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchRegisterUser));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchRegisterSerial));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchHost));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchPort));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchUsername));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchDomain));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchPassword));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchTabPage));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchTabTitle, ConsoleManager.SwitchTitle));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchTemplate));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchConnectionFileName));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchMacroScript));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchReport));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchReportOutput));
            ConsoleManager.commandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchReportSettings));
            ConsoleManager.CommandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchCustomField1));
            ConsoleManager.CommandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchCustomField2));
            ConsoleManager.CommandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchCustomField3));
            ConsoleManager.CommandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchCustomField4));
            ConsoleManager.CommandLineManager.RegisterCommandLineSwitch((BaseCommandLineOption) new ValueCommandLineOption(ConsoleManager.SwitchCustomField5));
            // The help text is also the message the manager shows by default.
            ConsoleManager.commandLineManager.DefaultMessage = ConsoleManager.HelpMessage;
        }

        /// <summary>
        /// Picks exactly one action by precedence and fills the fields it needs. The precedence is:
        /// export report, session plus macro, close, filter, change password, registration,
        /// template, connection file, host, and finally plain open. The earlier forms return at
        /// once, so switches read later are ignored for them. It returns false only after a bad
        /// GUID or a missing required value.
        /// </summary>
        private static bool ParseParameters()
        {
            // Both help names refer to one registered option, so the second lookup only matters if
            // the first name is not found.
            if (((BoolCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchHelp1) ?? (BoolCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchHelp2)).Found)
                ConsoleManager.helpFound = true;
            BoolCommandLineOption commandLineOptionBySwitch1 = (BoolCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchCloseOnDisconnect);
            if (commandLineOptionBySwitch1 != null && commandLineOptionBySwitch1.Found)
                AutoOpenManager.CloseOnDisconnnect = true;
            ValueCommandLineOption commandLineOptionBySwitch2 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchDataSource);
            // Repository and department are read only when a data source switch is present. A
            // value that is not a GUID makes new Guid throw, which ends parsing with a message.
            if (commandLineOptionBySwitch2 != null && commandLineOptionBySwitch2.Values.Length != 0)
            {
                try
                {
                    ConsoleManager.dataSourceID = new Guid?(new Guid(commandLineOptionBySwitch2.Values[0]));
                    ValueCommandLineOption commandLineOptionBySwitch3 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchRepository);
                    if (commandLineOptionBySwitch3 != null && commandLineOptionBySwitch3.Values.Length != 0)
                        ConsoleManager.repositoryID = commandLineOptionBySwitch3.Values[0];
                    ValueCommandLineOption commandLineOptionBySwitch4 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchDepartment);
                    if (commandLineOptionBySwitch4 != null && commandLineOptionBySwitch4.Values.Length != 0)
                        ConsoleManager.department = commandLineOptionBySwitch4.Values[0];
                }
                catch
                {
                    ConsoleManager.WriteLine(MsgResources.ConsoleManagerInvalidDataSourceId);
                    return false;
                }
            }
            ValueCommandLineOption commandLineOptionBySwitch5 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchReport);
            ValueCommandLineOption commandLineOptionBySwitch6 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchReportOutput);
            ValueCommandLineOption commandLineOptionBySwitch7 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchReportSettings);
            // Requires exactly one report value and exactly one output value. With two report
            // values, for example, this branch is skipped and parsing goes on to the session
            // switches.
            if (commandLineOptionBySwitch5 != null && commandLineOptionBySwitch5.Values.Length == 1 && (commandLineOptionBySwitch6 != null && commandLineOptionBySwitch6.Values.Length == 1))
            {
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenExportReport;
                // Either the closeapp or the closerdm switch sets closeApp.
                ConsoleManager.closeApp = ((BoolCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchCloseApp)).Found || ((BoolCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchCloseRdm)).Found;
                ConsoleManager.reportOutput = commandLineOptionBySwitch6.Values[0];
                ConsoleManager.reportID = commandLineOptionBySwitch5.Values[0];
                if (commandLineOptionBySwitch7?.Values != null && commandLineOptionBySwitch7.Values.Length != 0)
                    ConsoleManager.reportSettings = commandLineOptionBySwitch7.Values[0];
                return true;
            }
            ValueCommandLineOption commandLineOptionBySwitch8 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchSession);
            ValueCommandLineOption commandLineOptionBySwitch9 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchMacroScript);
            // The combined form needs exactly one session value and exactly one macro value.
            if (commandLineOptionBySwitch8 != null && commandLineOptionBySwitch8.Values.Length == 1 && (commandLineOptionBySwitch9 != null && commandLineOptionBySwitch9.Values.Length == 1))
            {
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenWithMacro;
                try
                {
                    // Splitting on semicolons drops empty entries, so "A;" counts as one ID. "A;B"
                    // counts as two and fails without a message.
                    string[] strArray1 = StringUtils.NullToEmpty(commandLineOptionBySwitch8.Values[0]).Split(new string[1]{ ";" }, StringSplitOptions.RemoveEmptyEntries);
                    string[] strArray2 = StringUtils.NullToEmpty(commandLineOptionBySwitch9.Values[0]).Split(new string[1]{ ";" }, StringSplitOptions.RemoveEmptyEntries);
                    if (((IEnumerable<string>) strArray1).Count<string>() != 1 || ((IEnumerable<string>) strArray2).Count<string>() != 1)
                        return false;
                    List<Guid> list = ((IEnumerable<string>) strArray1).Select<string, Guid>((Func<string, Guid>) (value => new Guid(value))).ToList<Guid>();
                    ConsoleManager.connectionIDs = list.ToArray();
                    list.Clear();
                    list.AddRange(((IEnumerable<string>) strArray2).Select<string, Guid>((Func<string, Guid>) (macroValue => new Guid(macroValue))));
                    ConsoleManager.macroScriptIDs = list.ToArray();
                }
                catch
                {
                    ConsoleManager.WriteLine(MsgResources.ConsoleManagerInvalidSessionOrMacroIdSpecified);
                    return false;
                }
                return true;
            }
            if (commandLineOptionBySwitch8 != null && commandLineOptionBySwitch8.Values.Length != 0)
            {
                try
                {
                    // The plain session form accepts several semicolon-separated GUIDs. For
                    // example, "A;B;" gives two IDs, and any entry that is not a GUID fails the
                    // whole parse.
                    ConsoleManager.connectionIDs = ((IEnumerable<string>) StringUtils.NullToEmpty(commandLineOptionBySwitch8.Values[0]).Split(new string[1]{ ";" }, StringSplitOptions.RemoveEmptyEntries)).Select<string, Guid>((Func<string, Guid>) (value => new Guid(value))).ToArray<Guid>();
                }
                catch
                {
                    ConsoleManager.WriteLine(MsgResources.ConsoleManagerInvalidSessionIdSpecified);
                    return false;
                }
            }
            // Close is checked after the session IDs are parsed, because ExecuteClose needs them.
            BoolCommandLineOption commandLineOptionBySwitch10 = (BoolCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchClose);
            if (commandLineOptionBySwitch10 != null && commandLineOptionBySwitch10.Found)
            {
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.Close;
                return true;
            }
            ValueCommandLineOption commandLineOptionBySwitch11 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchTabPage);
            if (commandLineOptionBySwitch11 != null && commandLineOptionBySwitch11.Values.Length != 0)
                ConsoleManager.tabPage = commandLineOptionBySwitch11.Values[0];
            ValueCommandLineOption commandLineOptionBySwitch12 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchFilter);
            if (commandLineOptionBySwitch12 != null && commandLineOptionBySwitch12.Values.Length != 0)
            {
                ConsoleManager.filter = commandLineOptionBySwitch12.Values[0];
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.Filter;
                return true;
            }
            ValueCommandLineOption commandLineOptionBySwitch13 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchChangePassword);
            ValueCommandLineOption commandLineOptionBySwitch14 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchRegisterUser);
            ValueCommandLineOption commandLineOptionBySwitch15 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchRegisterSerial);
            ValueCommandLineOption commandLineOptionBySwitch16 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchTemplate);
            ValueCommandLineOption commandLineOptionBySwitch17 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchHost);
            ValueCommandLineOption commandLineOptionBySwitch18 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchPort);
            ValueCommandLineOption commandLineOptionBySwitch19 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchUsername);
            ValueCommandLineOption commandLineOptionBySwitch20 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchDomain);
            ValueCommandLineOption commandLineOptionBySwitch21 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchPassword);
            ValueCommandLineOption commandLineOptionBySwitch22 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchConnectionFileName);
            ValueCommandLineOption commandLineOptionBySwitch23 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchCustomField1);
            ValueCommandLineOption commandLineOptionBySwitch24 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchCustomField2);
            ValueCommandLineOption commandLineOptionBySwitch25 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchCustomField3);
            ValueCommandLineOption commandLineOptionBySwitch26 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchCustomField4);
            ValueCommandLineOption commandLineOptionBySwitch27 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchCustomField5);
            // Host, port, credentials and custom fields are stored whatever action is chosen
            // below, so every later action can use them.
            if (commandLineOptionBySwitch17 != null && commandLineOptionBySwitch17.Values.Length != 0)
                ConsoleManager.hostName = commandLineOptionBySwitch17.Values[0];
            if (commandLineOptionBySwitch18 != null && commandLineOptionBySwitch18.Values.Length != 0)
                ConsoleManager.port = commandLineOptionBySwitch18.Values[0];
            if (commandLineOptionBySwitch19 != null && commandLineOptionBySwitch19.Values.Length != 0)
                ConsoleManager.userName = commandLineOptionBySwitch19.Values[0];
            if (commandLineOptionBySwitch20 != null && commandLineOptionBySwitch20.Values.Length != 0)
                ConsoleManager.domain = commandLineOptionBySwitch20.Values[0];
            if (commandLineOptionBySwitch21 != null && commandLineOptionBySwitch21.Values.Length != 0)
                ConsoleManager.password = commandLineOptionBySwitch21.Values[0];
            if (commandLineOptionBySwitch23 != null && commandLineOptionBySwitch23.Values.Length != 0)
                ConsoleManager.customField1 = commandLineOptionBySwitch23.Values[0];
            if (commandLineOptionBySwitch24 != null && commandLineOptionBySwitch24.Values.Length != 0)
                ConsoleManager.customField2 = commandLineOptionBySwitch24.Values[0];
            if (commandLineOptionBySwitch25 != null && commandLineOptionBySwitch25.Values.Length != 0)
                ConsoleManager.customField3 = commandLineOptionBySwitch25.Values[0];
            if (commandLineOptionBySwitch26 != null && commandLineOptionBySwitch26.Values.Length != 0)
                ConsoleManager.customField4 = commandLineOptionBySwitch26.Values[0];
            if (commandLineOptionBySwitch27 != null && commandLineOptionBySwitch27.Values.Length != 0)
                ConsoleManager.customField5 = commandLineOptionBySwitch27.Values[0];
            // Title is registered as an alias of the tab title option, so both lookups reach the
            // same values.
            ValueCommandLineOption commandLineOptionBySwitch28 = (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchTabTitle) ?? (ValueCommandLineOption) ConsoleManager.CommandLineManager.GetCommandLineOptionBySwitch(ConsoleManager.SwitchTitle);
            if (commandLineOptionBySwitch28 != null && commandLineOptionBySwitch28.Values.Length != 0)
                ConsoleManager.tabTitle = commandLineOptionBySwitch28.Values[0];
            // Change password has the highest precedence among these actions. When its switch has
            // a value, any registration, template or host switches only supply the fields stored
            // above.
            if (commandLineOptionBySwitch13 != null && commandLineOptionBySwitch13.Values.Length != 0)
            {
                ConsoleManager.newPassword = commandLineOptionBySwitch13.Values[0];
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.ChangePassword;
            }
            else if (commandLineOptionBySwitch15 != null && commandLineOptionBySwitch15.Values.Length != 0 || commandLineOptionBySwitch14 != null && commandLineOptionBySwitch14.Values.Length != 0)
            {
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.Register;
                if (commandLineOptionBySwitch14 == null || commandLineOptionBySwitch14.Values.Length == 0)
                {
                    ConsoleManager.WriteLine(MsgResources.ConsoleManagerTheNewRegistrationNameMustBeSpecified);
                    return false;
                }
                if (commandLineOptionBySwitch15 == null || commandLineOptionBySwitch15.Values.Length == 0)
                {
                    ConsoleManager.WriteLine(MsgResources.ConsoleManagerTheNewRegistrationSerialNumberMustBeSpecified);
                    return false;
                }
                // Leading colons are trimmed before quotes are removed. For example, "::x" becomes
                // "x" before RemoveQuotes runs.
                ConsoleManager.newRegistrationName = StringUtils.RemoveQuotes(commandLineOptionBySwitch14.Values[0].TrimStart(':'));
                ConsoleManager.newRegistrationSerial = StringUtils.RemoveQuotes(commandLineOptionBySwitch15.Values[0].TrimStart(':'));
            }
            else if (commandLineOptionBySwitch16 != null && commandLineOptionBySwitch16.Values.Length != 0)
            {
                // A template needs a host. Without one, parsing fails even though the template
                // switch was given.
                if (commandLineOptionBySwitch17 == null || commandLineOptionBySwitch17.Values.Length == 0)
                {
                    ConsoleManager.WriteLine(MsgResources.ConsoleManagerTheHostNameMustBeSpecified);
                    return false;
                }
                ConsoleManager.templateID = commandLineOptionBySwitch16.Values[0];
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenTemplate;
            }
            else if (commandLineOptionBySwitch22 != null && commandLineOptionBySwitch22.Values.Length != 0)
            {
                if (commandLineOptionBySwitch17 == null || commandLineOptionBySwitch17.Values.Length == 0)
                {
                    ConsoleManager.WriteLine(MsgResources.ConsoleManagerTheHostNameMustBeSpecified);
                    return false;
                }
                ConsoleManager.connectionfilename = commandLineOptionBySwitch22.Values[0];
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenQuickConnect;
            }
            else if (commandLineOptionBySwitch17 != null && commandLineOptionBySwitch17.Values.Length != 0)
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.OpenQuickConnect;
            else
                ConsoleManager.action = Daldevel.RemoteDesktopManager.Managers.ConsoleManager.Action.Open;
            return true;
        }

        /// <summary>
        /// Handles a file path given as the only argument, comparing extensions case-insensitively.
        /// An .rdd file returns 0 at once. An .rdm or .rdmj file must contain XML connections, and
        /// its main connection is then queued or opened. Any other extension, and any exception,
        /// falls through to closing the application, which returns 0.
        /// </summary>
        private static int? ProcessSingleFileArgument(string argument)
        {
            try
            {
                string str1 = argument;
                // An .rdmj file gets debug logging along the way and is deleted after it is read.
                bool flag = StringUtils.NullToEmpty(Daldevel.Utils.FileUtils.GetExtension(str1)).ToUpper() == ".rdmj".ToUpper();
                if (flag)
                    LogManager.LogDebug("RDMJump: " + str1, DebugLevel.Low);
                if (StringUtils.NullToEmpty(Daldevel.Utils.FileUtils.GetExtension(str1)).ToUpper() == ".rdd".ToUpper())
                    return new int?(0);
                if (StringUtils.NullToEmpty(Daldevel.Utils.FileUtils.GetExtension(str1)).ToUpper() == ".rdm".ToUpper() || StringUtils.NullToEmpty(Daldevel.Utils.FileUtils.GetExtension(str1)).ToUpper() == ".rdmj".ToUpper())
                {
                    string str2 = Daldevel.Utils.FileUtils.ReadAllText(str1);
                    if (!SerializationManager.IsXml(str2))
                    {
                        UIService.ShowErrorMessage(MsgResources.UnableToOpenEncryptedFile);
                        return new int?(-1);
                    }
                    Daldevel.RemoteDesktopManager.Business.Connection[] objectOfType = (Daldevel.RemoteDesktopManager.Business.Connection[]) SerializationManager.LoadObjectFromString(str2, typeof (Daldevel.RemoteDesktopManager.Business.Connection[]), false);
                    if (flag)
                    {
                        try
                        {
                            // Deletion failures are ignored so they do not block opening the
                            // connections that were already loaded.
                            File.Delete(str1);
                        }
                        catch
                        {
                        }
                    }
                    // An empty array fails with -1. A null result or a null main connection throws
                    // instead and is handled by the exit path below.
                    if (objectOfType.Length == 0)
                        return new int?(-1);
                    Daldevel.RemoteDesktopManager.Business.Connection mainConnection = ConsoleManager.FindMainConnection(objectOfType);
                    // Embedded connections are handed to AutoOpenManager together with all loaded
                    // connections and return null. Other connections open directly and return 0.
                    if (mainConnection.OpenEmbedded)
                    {
                        if (flag)
                            LogManager.LogDebug("RDMJump: Open Embeded", DebugLevel.Low);
                        AutoOpenManager.Connection = mainConnection;
                        AutoOpenManager.LinkedConnections = objectOfType;
                        AutoOpenManager.Action = ProtocolHandlerAction.Launch;
                        return new int?();
                    }
                    if (flag)
                        LogManager.LogDebug("RDMJump: Open Default", DebugLevel.Low);
                    Daldevel.RemoteDesktopManager.Managers.ConnectionManager.OpenConnection(mainConnection);
                    return new int?(0);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
            // Reached for unhandled extensions and after any exception. It tries the application's
            // own exit first, and if that throws, logs it and shows the update error message.
            try
            {
                ApplicationManager.Exit();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                UIService.ShowErrorMessage(MsgResources.ConsoleManagerTheApplicationIsUnableToExecuteTheAutoUpdate);
            }
            // The WinForms exit runs whether or not the application's own exit succeeded.
            System.Windows.Forms.Application.Exit();
            return new int?(0);
        }

        /// <summary>
        /// Showing help counts as a failed run, so the exit code is -1.
        /// </summary>
        private static int ShowHelp()
        {
            ConsoleManager.WriteLine(ConsoleManager.HelpMessage);
            return -1;
        }

        /// <summary>
        /// Always logs the message. When attached to a console it writes there instead of using the
        /// UI. Otherwise it shows a UI message only when disableUI is false and the text is not
        /// empty, so calls that use the default only log.
        /// </summary>
        private static void WriteLine(string value, bool disableUI = true)
        {
            LogManager.LogDebug(value, DebugLevel.Minimal);
            if (ConsoleManager.attached)
            {
                Console.WriteLine(value);
                return;
            }
            if (string.IsNullOrEmpty(value) | disableUI)
                return;
            UIService.ShowMessage(value);
        }

        /// <summary>
        /// The values' order sets their numbers, and Open, the first value, is what the action
        /// field holds before any parse.
        /// </summary>
        public enum Action
        {
            Open,
            ChangePassword,
            Register,
            OpenTemplate,
            OpenQuickConnect,
            Close,
            CloseVPN,
            OpenVPN,
            Filter,
            OpenWithMacro,
            OpenExportReport,
        }
    }
}

/*
 * Gives the rest of the client one static entry point for GTK dialogs, message boxes, login
 * prompts, file panels and two-factor setup windows, and for refreshing the main window. Most Show
 * methods follow the same path: build a window, Run it modally, read its properties, Destroy it,
 * and turn the GTK response code into a bool, a WinForms DialogResult, a string or a small private
 * result object. Shared static state links the calls. A stack of registered modal windows supplies
 * the parent for every message and file dialog, so a window must be registered before any of them
 * is shown. A nesting counter lets BeginUpdate and EndUpdate batch refreshes of FrmMain, and a
 * reference count keeps a single wait-progress window alive across nested Show and Hide calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    using Utils = global::Daldevel.Utils;

    public static class UIManager
    {
        /// <summary>
        /// Guards only the ready flag below; the other static fields are read and written without
        /// it.
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// Gate for DisableSetControlStates and EnableSetControlStates: until it is true, both
        /// return without touching FrmMain.
        /// </summary>
        public static bool AllPhasesInitialized { get; set; }
        /// <summary>
        /// Main form that RefreshView, ViewMode and the control-state methods forward to; while it
        /// is null, those calls do nothing. MaximizeApplication also needs it to be a Gtk.Window.
        /// </summary>
        public static Forms.ILinuxMainForm FrmMain { get; set; }
        public static bool IsShowGroupDetails => true;

        /// <summary>
        /// Backing field for Ready, accessed only through the locked property.
        /// </summary>
        private static bool ready;

        /// <summary>
        /// Each get and set takes lockObject, so reads and writes of the flag are serialized with
        /// each other.
        /// </summary>
        public static bool Ready
        {
            get
            {
                lock (lockObject)
                {
                    return ready;
                }
            }
            set
            {
                lock (lockObject)
                {
                    ready = value;
                }
            }
        }

        /// <summary>
        /// Dark and DarkAccent both give Theme.Dark; every other Linux theme option gives
        /// Theme.Light.
        /// </summary>
        public static Theme Theme => OptionManager.Options.LinuxTheme is LinuxUITheme.Dark or LinuxUITheme.DarkAccent ? Theme.Dark : Theme.Light;

        /// <summary>
        /// Nesting depth of BeginUpdate calls. While it is above zero, RefreshView skips the main
        /// form refresh. EndUpdate never drops it below zero.
        /// </summary>
        private static int beginUpdateCount;
        /// <summary>
        /// Stack of currently open modal windows; the top entry is the parent of every message and
        /// file dialog built in this class.
        /// </summary>
        private static readonly Stack<Gtk.Window> parents = new();
        
        #region ViewMode

        /// <summary>
        /// Nullable, so an unset mode reads as the enum's default value through GetValueOrDefault.
        /// </summary>
        private static ViewMode? viewMode;

        public static ViewMode ViewMode
        {
            get => viewMode.GetValueOrDefault();

            // Setting the mode refreshes the view at once (checkOnline false) when the main form
            // implements IConnectionSource; otherwise only the field changes.
            set
            {
                viewMode = value;

                (FrmMain as IConnectionSource)?.RefreshView(false);
            }
        }

        #endregion

        public static bool DisablePromptGoOffline { get; set; }

        /// <summary>
        /// Calls nest and each one must be paired with EndUpdate; two Begins need two Ends before a
        /// refresh happens.
        /// </summary>
        public static void BeginUpdate()
        {
            beginUpdateCount++;
        }

        /// <summary>
        /// Returns silently before startup has finished or before the main form exists, so early
        /// callers need no null checks.
        /// </summary>
        public static void DisableSetControlStates()
        {
            if (FrmMain == null || !AllPhasesInitialized)
            {
                return;
            }

            FrmMain.DisableSetControlStates();
        }

        public static void EnableSetControlStates(bool shouldSetControlStates = true)
        {
            if (FrmMain == null || !AllPhasesInitialized)
            {
                return;
            }

            FrmMain.EnableSetControlStates(shouldSetControlStates);
        }

        /// <summary>
        /// Example: Begin, Begin, End leaves the count at 1 and nothing refreshes; the next End
        /// drops it to 0 and calls RefreshView(checkOnline). An End with no matching Begin leaves
        /// the count at 0 and still refreshes.
        /// </summary>
        public static void EndUpdate(bool checkOnline = false)
        {
            if (beginUpdateCount > 0)
            {
                beginUpdateCount--;
            }

            if (beginUpdateCount == 0)
            {
                RefreshView(checkOnline);
            }
        }

        /// <summary>
        /// Must be balanced by UnregisterModalWindow when the window closes; until then, later
        /// dialogs keep this window as their parent.
        /// </summary>
        public static void RegisterModalWindow(Gtk.Window window)
        {
            parents.Push(window);
        }

        /// <summary>
        /// Stack.Peek throws InvalidOperationException on an empty stack, so every dialog method
        /// that calls this needs at least one registered window.
        /// </summary>
        public static Gtk.Window GetCurrentModalWindow()
        {
            return parents.Peek();
        }

        /// <summary>
        /// Tolerates an extra call: with nothing registered it returns instead of letting Pop
        /// throw.
        /// </summary>
        public static void UnregisterModalWindow()
        {
            if (!parents.Any())
            {
                return;
            }
            
            parents.Pop();
        }

        /// <summary>
        /// The single wait-progress window shared by ShowWaitProgress and HideWaitProgress; null
        /// when none is shown.
        /// </summary>
        private static Client.Windows.WaitProgressWindow waitProgressWindow;
        /// <summary>
        /// Number of extra ShowWaitProgress calls made while the window was already up; each
        /// HideWaitProgress consumes one before the window is actually closed.
        /// </summary>
        private static int waitProgressCount;

        /// <summary>
        /// Wraps the single port in an array so both overloads share the same dialog logic.
        /// </summary>
        public static int GeneratePort(int excludedPort) => GeneratePort(new[] { excludedPort });

        /// <summary>
        /// Returns the port chosen in the generator window, or -1 when the window ends with
        /// anything other than Accept. The excluded ports are handed to the window as given.
        /// </summary>
        public static int GeneratePort(int[] excludedPorts = null)
        {
            var port = -1;
            var portGeneratorWindow = new Client.Windows.PortGeneratorWindow(excludedPorts);

            if (portGeneratorWindow.Run() == (int)Gtk.ResponseType.Accept)
            {
                port = portGeneratorWindow.SelectedPort;
            }

            portGeneratorWindow.Destroy();

            return port;
        }
        

        /// <summary>
        /// Builds the text for an access-denied dialog. A null result gives the generic message,
        /// and a successful result gives null. A specific validation error picks its own wording;
        /// other errors pick add, delete or edit wording from the save mode.
        /// </summary>
        public static string GetAccessDeniedMessage(Business.CanSaveResult result, bool includeMissingGroups = true)
        {
            if (result == null)
            {
                return Properties.MsgResources.ShowAccessDenied;
            }
            if (result.Result)
            {
                return null;
            }

            string message;

            switch (result.Error)
            {
                case Business.CanSaveResult.ValidationError.IncorrectDatabaseAddressee:
                {
                    message = Properties.MsgResources.AddingEntryToADifferentDepartmentIsNotAllowed;
                    break;
                }

                case Business.CanSaveResult.ValidationError.RootAccessDenied:
                {
                    message = Properties.MsgResources.ShowAccessDeniedInRoot;
                    break;
                }

                case Business.CanSaveResult.ValidationError.IncorrectAddressee:
                {
                    message = Properties.MsgResources.AddingEntryIsNotAllowedInThisGroup;
                    break;
                }

                // Covers every error not listed above, including NoError; Mode values other than
                // Add and Delete fall through to the edit wording.
                default:
                {
                    switch (result.Mode)
                    {
                        case SaveMode.Add:
                            message = Properties.MsgResources.ShowAccessDeniedAdd;
                            break;

                        case SaveMode.Delete:
                            message = Properties.MsgResources.ShowAccessDeniedDelete;
                            break;

                        default:
                            message = Properties.MsgResources.ShowAccessDeniedEdit;
                            break;
                    }

                    // NoError here means the save was refused without a specific validation error,
                    // so the user-security rights hint follows after a blank line.
                    if (result.Error == Business.CanSaveResult.ValidationError.NoError)
                    {
                        message = message + "\r\n\r\n" + Properties.MsgResources.YouDontHaveTheRightInUserSecurity + "\r\n";
                    }

                    break;
                }
            }

            // Example: DeniedGroupName "Servers" appends a new line built from
            // UnableToSaveInGroup, with "Servers" in its placeholder.
            if (!string.IsNullOrEmpty(result.DeniedGroupName))
            {
                message = message + "\r\n" + string.Format(Properties.MsgResources.UnableToSaveInGroup, result.DeniedGroupName);
            }

            // Emptiness is tested on MissingSecurityGroups, while the text printed comes from
            // MissingSecurityGroupNames, one name per line after a blank line.
            if (!Utils.ArrayUtils.IsNullOrEmpty(result.MissingSecurityGroups))
            {
                message = message + "\r\n\r\n" + Utils.StringUtils.Concat(result.MissingSecurityGroupNames, "\r\n");
            }

            return message;
        }

        /// <summary>
        /// Reference-counted close. With the count at 2, two calls only decrement it and the third
        /// destroys the window. Nothing happens when no window exists.
        /// </summary>
        public static void HideWaitProgress()
        {
            if (waitProgressWindow == null)
            {
                return;
            }

            if (waitProgressCount >= 1)
            {
                waitProgressCount--;
                return;
            }

            waitProgressWindow.Hide();
            waitProgressWindow.Destroy();
            waitProgressWindow = null;
        }

        /// <summary>
        /// Toggles between maximized and normal. When the GDK window does not exist yet, its state
        /// cannot be read and the window is maximized.
        /// </summary>
        public static void MaximizeApplication()
        {
            if (FrmMain is not Gtk.Window wnd)
            {
                return;
            }

            if (wnd.Window != null && wnd.Window.State.HasFlag(Gdk.WindowState.Maximized))
            {
                wnd.Unmaximize();
            }
            else
            {
                wnd.Maximize();
            }
        }

        /// <summary>
        /// Does not minimize anything itself. It applies only the lock-on-minimize option, locking
        /// when that option is on and the lock service is not already locked.
        /// </summary>
        public static void MinimizeApplication()
        {
            if (OptionManager.Options.AutoLockOnMinimize && !Kernel.LockService.IsLocked)
            {
                Kernel.LockService.Lock(false, true);
            }
        }

        public static void RefreshView()
        {
            RefreshView(false);
        }

        /// <summary>
        /// forceRefresh clears the connection cache even while updates are batched. The main form
        /// refresh itself is skipped while the BeginUpdate count is above 0.
        /// </summary>
        public static void RefreshView(bool checkOnline, bool forceRefresh = false)
        {
            if (FrmMain == null)
            {
                return;
            }

            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            if (beginUpdateCount == 0)
            {
                FrmMain.RefreshView(checkOnline);
            }
        }

        /// <summary>
        /// Run blocks until the window closes; Destroy is then called before the using block
        /// disposes it.
        /// </summary>
        public static void ShowAbout()
        {
            using (var aboutWindow = new Client.Windows.AboutWindow())
            {
                aboutWindow.Run();
                aboutWindow.Destroy();
            }
        }

        /// <summary>
        /// True only when the user confirms with Ok; closing the window or any other button counts
        /// as declining.
        /// </summary>
        public static bool ShowBeforeConnectionPromptMessage(Business.ConnectionEvents connectionEvents)
        {
            using (Client.Windows.BeforeConnectionPromptMessageWindow promptMessageWindow = new(connectionEvents))
            {
                int result = promptMessageWindow.Run();

                promptMessageWindow.Destroy();

                return result == (int) Gtk.ResponseType.Ok;
            }
        }

        public static void ShowAccessDenied(Business.CanSaveResult result)
        {
            ShowErrorMessage(GetAccessDeniedMessage(result));
        }

        /// <summary>
        /// Maps the window responses to WinForms results: Cancel to Cancel, Accept to Yes, Reject
        /// to No. Any other response, such as closing the window, gives None.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowAddEntryAsChild(Business.Connection connection)
        {
            using (Client.Windows.AddEntryAsChildWindow wnd = new(connection))
            {
                var dlgRet = wnd.Run();

                switch (dlgRet)
                {
                    case (int)Gtk.ResponseType.Cancel:
                        {
                            return System.Windows.Forms.DialogResult.Cancel;
                        }

                    case (int)Gtk.ResponseType.Accept:
                        {
                            return System.Windows.Forms.DialogResult.Yes;
                        }

                    case (int)Gtk.ResponseType.Reject:
                        {
                            return System.Windows.Forms.DialogResult.No;
                        }
                }
            }

            return System.Windows.Forms.DialogResult.None;
        }

        /// <summary>
        /// Every response other than Cancel is reported as OK.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
        {
            var result = new Client.Windows.CancellableWaitProgressWindow(message, action, cancelAction).Run();

            if (result == (int)Gtk.ResponseType.Cancel)
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }

            return System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// The connection must not be null because its name is read. When it has a name, the
        /// session text passed in is replaced by that name plus the main group in parentheses: Name
        /// "Web01" with GroupMain "Prod" gives "Web01 (Prod)". An empty name keeps the caller's
        /// session text.
        /// </summary>
        public static bool ShowConnectionAlreadyOpenedConfirmation(Business.Connection connection, string userName,
            string databaseUsername, string connectionUser, string computerName, string openedSince, string comment, string session)
        {
            if (!string.IsNullOrEmpty(connection.Name))
            {
                session = connection.Name; 

                if(!string.IsNullOrEmpty(connection.GroupMain))
                {
                    session = session + " (" + connection.GroupMain + ")";
                }
            }

            var conf = new Client.Windows.AlreadyOpenedConfirmationWindow(connection)
            {
                UserName = userName,
                DatabaseUsername = databaseUsername,
                ConnectionUser = connectionUser,
                MachineName = computerName, 
                OpenedSince = openedSince,
                Comment = comment,
                Session = session
            };

            // Destroy runs in finally, so the window is removed even if Run throws.
            try
            {
                return conf.Run() == (int) Gtk.ResponseType.Ok;
            }
            finally
            {
                conf.Destroy();
            }
        }

        /// <summary>
        /// informativeText is appended after a blank line when present. The text is passed as the
        /// argument of the "{0}" format with markup off, so braces or angle brackets in it are
        /// shown literally. Always returns false.
        /// </summary>
        public static bool ShowErrorMessage(string message, string informativeText = null, Core.IWindow inWindow = null)
        {
            string msg = message;

            if (!string.IsNullOrEmpty(informativeText))
            {
                msg = message + "\n\n" + informativeText;
            }

            SplashScreenManager.HideSplashScreen();

            using (var md = new Gtk.MessageDialog(GetCurrentModalWindow(), Gtk.DialogFlags.Modal, Gtk.MessageType.Error,
                       Gtk.ButtonsType.Ok, false, "{0}", msg))
            {
                md.Run();
                md.Destroy();
            }

            return false;
        }

        public static bool ShowExpiredSubscriptionMessage()
        {
            return ShowErrorMessage(Properties.MsgResources.TheCurrentSubscriptionIsExpired);
        }
        
        /// <summary>
        /// Three outcomes: Cancel gives Canceled with no key, Ok gives the typed master key, and
        /// any other response, such as closing the window, gives Canceled with an empty key.
        /// </summary>
        public static Services.IXmlMasterKeyResult ShowXmlDataSourceMasterKey()
        {
            Services.IXmlMasterKeyResult result;
            
            using (Client.Windows.AskMasterKeyWindow wnd = new Client.Windows.AskMasterKeyWindow())
            {
                var dlgRet = wnd.Run();

                switch (dlgRet)
                {
                    case (int)Gtk.ResponseType.Cancel:
                        result = new XmlMasterKeyResult{ Canceled = true };
                        break;
                    case (int)Gtk.ResponseType.Ok:
                        result = new XmlMasterKeyResult {Canceled = false, MasterKey = wnd.MasterKey};
                        break;
                    default:
                        result = new XmlMasterKeyResult {Canceled = true, MasterKey = string.Empty};
                        break;
                }
                
                wnd.Destroy();
            }

            return result;
        }

        /// <summary>
        /// Returns the view's token however the view was closed; no response code is checked.
        /// </summary>
        public static string ShowDropboxAuthenticator(string appKey)
        {
            Client.Views.Login.DropboxValidationView view = new(appKey);
            view.Run();
            string token = view.Token;
            view.Destroy();
            return token;
        }
        
        /// <summary>
        /// Only an Ok response yields the private key bytes; anything else returns Canceled with no
        /// bytes. Destroy runs in finally on both paths.
        /// </summary>
        public static Core.IHubOfflinePasswordResult ShowHubOfflinePassword(Hub.Lucid.Clients.EncryptionContext lucidEncryptionContext)
        {
            Client.Views.Login.HubOfflinePasswordView view = new(lucidEncryptionContext);

            try
            {
                if (view.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new HubOfflinePasswordResult { Canceled = true };
                }
                else
                {
                    return new HubOfflinePasswordResult
                    {
                        Canceled = false,
                        PrivateKeyBytes = view.PrivateKeyBytes
                    };
                }
            }
            finally
            {
                view.Destroy();
            }
        }

        public static Core.ILogOpenConnectionComment ShowLogOpenConnectionComment(string connectionName, bool isRequired, bool isRequiredTicket, bool isOpenCredentialComment = false)
        {
            return new LogOpenConnectionComment
            {
                Canceled = false,
                Message = string.Empty,
                TicketNumber = string.Empty
            };
        }

        /// <summary>
        /// Informational counterpart of ShowErrorMessage, with the same parent, format and return
        /// rules.
        /// </summary>
        public static bool ShowMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();

            using (Gtk.MessageDialog md = new(GetCurrentModalWindow(), Gtk.DialogFlags.Modal, Gtk.MessageType.Info,
                       Gtk.ButtonsType.Ok, false, "{0}", message))
            {
                md.Run();
                md.Destroy();
            }

            return false;
        }
        
        public static bool ShowErrorDetailMessage(string message, string informativeText = null, Core.IWindow inWindow = null)
        {
            return ShowErrorMessage(message, informativeText, inWindow);
        }

        /// <summary>
        /// Example: ("Failed", "a", "b") shows "Failed", a blank line, then "a" and "b" on separate
        /// lines joined with Environment.NewLine.
        /// </summary>
        public static bool ShowErrorDetailMessage(string message, params string[] detailsPerLine)
        {
            return ShowErrorMessage(message, String.Join(Environment.NewLine, detailsPerLine));
        }

        /// <summary>
        /// True only when the unable-to-connect dialog returns Yes; every other result gives false.
        /// </summary>
        public static bool ShowGoOfflinePrompt(Business.DataSources.BaseConnectionDataSource connectionDataSource, Exception ex, string message, bool offlineModeAvailable = true, bool largeMode = false)
        {
            return Kernel.UIService.ShowUnableToConnectToDataSource(connectionDataSource, ex, message, offlineModeAvailable, largeMode) == System.Windows.Forms.DialogResult.Yes;
        }

        public static bool ShowErrorDetailMessage(Exception exception)
        {
            using (Client.Windows.ErrorDetailWindow md = new(exception))
            {
                md.Show();
                md.Destroy();
            }

            return false;
        }
        
        /// <summary>
        /// exclude is passed straight to the window. The result is read from the window after Run,
        /// whatever response code Run returned.
        /// </summary>
        public static FileExistsResult ShowFileExists(string filename, params FileExistsResult[] exclude)
        {
            Client.Windows.FileExistsWindow wnd = new(filename, exclude);
            
            try
            {
                wnd.Run();
                return wnd.Result;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// A Close response calls ApplicationManager.Exit after the window has been destroyed; the
        /// return value is true only for Ok.
        /// </summary>
        public static bool ShowFreeRegistration()
        {
            using (Client.Windows.RegistrationFreeOptionWindow wnd = new Client.Windows.RegistrationFreeOptionWindow())
            {
                var dlgRet = wnd.Run();
                
                wnd.Destroy();

                if (dlgRet == (int)Gtk.ResponseType.Close)
                {
                    ApplicationManager.Exit();
                }

                return dlgRet == (int)Gtk.ResponseType.Ok;
            }
        }

        /// <summary>
        /// The result starts as canceled and is switched only on Ok; the password is converted to a
        /// SecureString before the view is destroyed.
        /// </summary>
        public static Services.IMySQLLoginResult ShowMySQLLogin(string userName, bool userNameEditable, string database, bool isOfflinePrompt)
        {
            var result = new MYSQLLoginResult
            {
                Cancel = true
            };

            Client.Views.Login.MySQLLoginView view = new(isOfflinePrompt)
            {
                Username = userName,
                Schema = database,
                UsernameEditable = userNameEditable
            };

            try
            {
                if (view.Run() == (int)Gtk.ResponseType.Ok)
                {
                    result.UserName = view.Username;
                    result.Password = Utils.StringUtils.ToSecureString(view.Password);
                    result.Cancel = false;
                }
            }
            finally
            {
                view.Destroy();
            }

            return result;
        }

        /// <summary>
        /// title and image replace the window header only when given, and the image is converted to
        /// a GDK pixbuf. Returns null unless the response is Ok.
        /// </summary>
        public static Business.Connection ShowSelectEntry(Business.Connection[] connections, string title = "", Drawing.Image image = null)
        {
            Client.Windows.Select.SelectEntryWindow wnd = new();

            if (!string.IsNullOrEmpty(title))
            {
                wnd.HeaderTitle = title;
            }

            if (image != null)
            {
                wnd.HeaderImage = Services.Extensions.ToPixbuf(image);
            }
            
            wnd.LoadConnectionList(connections);
            
            try
            {
                return wnd.Run() == (int) Gtk.ResponseType.Ok ? wnd.SelectedConnection : null;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when no host is confirmed.
        /// </summary>
        public static string ShowSelectFromAlternateHostList(string[] alternateHosts)
        {
            Client.Windows.Select.SelectAlternateHostWindow wnd = new(alternateHosts);
            
            try
            {
                return wnd.Run() == (int) Gtk.ResponseType.Ok ? wnd.SelectedItem : string.Empty;
            }
            finally
            {
                wnd.Destroy();
            }
        }
        
        /// <summary>
        /// A null sequence becomes an empty array, so the window always receives a list.
        /// </summary>
        public static Core.ISelectPasswordListEntryResult ShowSelectPasswordListEntry(IEnumerable<Business.PasswordListItem> passwords, Business.Connection owner)
        {
            Client.Windows.Select.SelectPasswordListEntryWindow wnd = new(passwords == null ? Array.Empty<Business.PasswordListItem>() : passwords.ToArray(), owner);
            
            try
            {
                if (wnd.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new SelectPasswordListEntryResult {Canceled = true};
                }

                return new SelectPasswordListEntryResult {Canceled = false, Result = wnd.CurrentItem};
            }
            finally
            {
                wnd.Destroy();
            }
        }

        public static Business.ReportDescriptor ShowSelectReport()
        {
            Client.Windows.Reports.ReportListWindow wnd = new();
            
            try
            {
                return wnd.Run() == (int) Gtk.ResponseType.Ok ? wnd.ReportDescriptor : null;
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Needs the Apply response and a selected row. DisplayNo is one-based and the result is
        /// zero-based, so "2" returns 1. Cancel or no selection returns -1; a non-numeric DisplayNo
        /// makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public static int ShowSelectScreenDisplay(Core.DataTable table)
        {
            Client.Windows.Select.DisplaySelectionWindow wnd = new(table);
            int dlgRet = wnd.Run();

            Core.DataRow display = wnd.SelectedDisplay;

            wnd.Destroy();

            if (dlgRet != (int)Gtk.ResponseType.Apply || display == null)
            {
                return -1;
            }

            return Convert.ToInt32(display["DisplayNo"].ToString()) - 1;
        }
        
        /// <summary>
        /// Returns the don't-show-again state regardless of which response closed the window.
        /// </summary>
        public static bool ShowSystemMessage(string message)
        {
            Client.Windows.SystemMessageWindow wnd = new(message);
            wnd.Run();
            
            try
            {
                return wnd.DontShowAgain;
            }
            finally
            {
                wnd.Destroy();
            }
        }
        
        /// <summary>
        /// Unlike the other message methods, this one leaves the splash screen as it is before
        /// showing the warning.
        /// </summary>
        public static void ShowValidationMessage(string message)
        {
            using (Gtk.MessageDialog md = new(GetCurrentModalWindow(), Gtk.DialogFlags.Modal, Gtk.MessageType.Warning,
                       Gtk.ButtonsType.Ok, false, "{0}", message))
            {
                md.Run();
                md.Destroy();
            }
        }

        /// <summary>
        /// The password is read before Destroy; null is returned for every response except Ok.
        /// </summary>
        public static string ShowVaultLogin(string vaultName, Drawing.Image vaultImage)
        {
            using (var wnd = new Client.Views.Login.VaultLoginView(vaultName, vaultImage))
            {
                var dlgRet = wnd.Run();
                var password = wnd.Password;

                wnd.Destroy();

                return dlgRet != (int) Gtk.ResponseType.Ok ? null : password;
            }
        }

        /// <summary>
        /// Anything other than Yes, including closing the dialog, is reported as No.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowYesNoQuestionMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();

            using (Gtk.MessageDialog md = new(GetCurrentModalWindow(), Gtk.DialogFlags.Modal,  Gtk.MessageType.Question, Gtk.ButtonsType.YesNo, false, "{0}", message))
            {
                var dlgRet = md.Run();
                md.Destroy();

                return dlgRet == (int) Gtk.ResponseType.Yes ? System.Windows.Forms.DialogResult.Yes : System.Windows.Forms.DialogResult.No;
            }
        }

        /// <summary>
        /// Yes and No map directly; every other response, including closing the dialog, becomes
        /// Cancel.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowYesNoCancelMessage(Drawing.Image image, string message, string yesButtonText, string noButtonText, string cancelButtonText, string informativeText = null)
        {                       
            Client.Windows.Messages.YesNoCancelMessageDialog md = new(image, message, yesButtonText, noButtonText, cancelButtonText, informativeText);
            
            int dlgRet = md.Run();
            md.Destroy();

            switch ((Gtk.ResponseType)dlgRet)
            {
                case Gtk.ResponseType.No:
                    return System.Windows.Forms.DialogResult.No;
                
                case Gtk.ResponseType.Yes:
                    return System.Windows.Forms.DialogResult.Yes;
            }

            return System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Warning-styled twin of ShowYesNoQuestionMessage; only Yes gives Yes.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowYesNoWarningMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();

            using (Gtk.MessageDialog md = new(GetCurrentModalWindow(), Gtk.DialogFlags.Modal, Gtk.MessageType.Warning, Gtk.ButtonsType.YesNo, false, "{0}", message))
            {
                var dlgRet = md.Run();
                md.Destroy();

                return dlgRet == (int) Gtk.ResponseType.Yes ? System.Windows.Forms.DialogResult.Yes : System.Windows.Forms.DialogResult.No;
            }
        }

        /// <summary>
        /// Does nothing while the splash screen is visible, so a matching HideWaitProgress later
        /// finds no window and returns. When a window already exists, only the counter grows and
        /// the new message is not shown.
        /// </summary>
        public static void ShowWaitProgress(string message)
        {
            if (SplashScreenManager.IsSplashScreenVisible)
            {
                return;
            }

            if (waitProgressWindow != null)
            {
                waitProgressCount++;
                return;
            }

            waitProgressWindow = new Client.Windows.WaitProgressWindow(message);

            // The window is created on the calling thread but shown through ThreadManager.Invoke.
            ThreadManager.Invoke(delegate
            {
                waitProgressWindow.Show();
            });
        }
        
        /// <summary>
        /// customMessage replaces the window's default text only when it has non-whitespace
        /// content; Run blocks until the window closes.
        /// </summary>
        public static void ShowWaitingForVPN(int waitTime, string customMessage)
        {
            var waitingWindow = new Client.Windows.WaitingForVPNWindow(waitTime);

            if (!string.IsNullOrWhiteSpace(customMessage))
            {
                waitingWindow.CustomMessage = customMessage;
            }

            waitingWindow.Run();

            waitingWindow.Destroy();
        }

        /// <summary>
        /// Returns OK only for the Ok button; closing the dialog counts as Cancel.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowOkCancelWarningMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();

            int ret;

            using (Gtk.MessageDialog md = new(GetCurrentModalWindow(), Gtk.DialogFlags.Modal, Gtk.MessageType.Info, Gtk.ButtonsType.OkCancel, false, "{0}", message))
            {
                ret = md.Run();
                md.Destroy();
            }

            return ret == (int) Gtk.ResponseType.Ok ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Returns true only for Ok; Destroy runs in finally.
        /// </summary>
        public static bool ShowOkCancelConfirmationMessage(string message)
        {
            Gtk.MessageDialog md = new(GetCurrentModalWindow(), Gtk.DialogFlags.Modal, Gtk.MessageType.Question, Gtk.ButtonsType.OkCancel, false, "{0}", message);

            try
            {
                return md.Run() == (int)Gtk.ResponseType.Ok;
            }
            finally
            {
                md.Destroy();
            }
        }

        /// <summary>
        /// Returns the raw GTK response code and leaves the caller to map it to one of the given
        /// buttons.
        /// </summary>
        public static int ShowActionsMessage(Drawing.Image image, string message, params string[] buttons)
        {
            Client.Windows.ActionsMessageDialog wnd = new(image, message, buttons);
            
            try
            {
                return wnd.Run();
            }
            finally
            {
                wnd.Destroy();
            }
        }
        
        /// <summary>
        /// Returns an empty string when the user does not confirm with Ok.
        /// </summary>
        public static string ShowPrivateKeyPassphrase()
        {
            string passphrase = string.Empty;

            using (Client.Windows.Login.PrivateKeyPassphraseWindow window = new(string.Empty))
            {
                int dlgResult = window.Run();
                
                if (dlgResult == (int) Gtk.ResponseType.Ok)
                {
                    passphrase = window.Passphrase;
                }

                window.Destroy();

                return passphrase;
            }
        }
        
        /// <summary>
        /// Three outcomes. Ok returns the entered user name and password. Reject means go offline
        /// and is reported as not canceled with GoOffline set. Any other response is Canceled. The
        /// view is destroyed before returning and disposed in finally.
        /// </summary>
        public static Services.IRDMSLoginResult ShowRDMSLogin(string userName, string password, bool canChangeUserName, bool offlinePromptMode, bool showGoOffline, bool unlockMode)
        {
            Client.Views.Login.RDMSLoginView view = new()
            {
                Username = userName,
                Password = password,
                CanChangeUser = canChangeUserName,
                IsOfflinePrompt = offlinePromptMode,
                ShowGoOffline = showGoOffline,
                UnlockMode = unlockMode
            };

            try
            {
                view.SetControlStates();

                view.SetControlStates();

                var dlgRet = view.Run();

                Services.IRDMSLoginResult result;
                
                if (dlgRet == (int) Gtk.ResponseType.Ok)
                {
                    result = new RDMSLoginResult
                    {
                        Canceled = false,
                        GoOffline = false,
                        UserName = view.Username,
                        Password = view.Password
                    };
                }
                else if (dlgRet == (int) Gtk.ResponseType.Reject)
                {
                    result = new RDMSLoginResult
                    {
                        Canceled = false,
                        GoOffline = true
                    };
                }
                else
                {
                    result = new RDMSLoginResult
                    {
                        Canceled = true,
                        GoOffline = false
                    };
                }

                view.Destroy();

                return result;
            }
            finally
            {
                view?.Dispose();
            }
        }

        /// <summary>
        /// hasChanges is taken from the window for every response, so it can be true even when
        /// false is returned.
        /// </summary>
        public static bool ShowRegistrationOption(out bool hasChanges)
        {
            using (Client.Windows.RegistrationOptionWindow wnd = new Client.Windows.RegistrationOptionWindow())
            {
                var dlgRet = wnd.Run();
                hasChanges = wnd.HasChanged;
                wnd.Destroy();

                return dlgRet == (int)Gtk.ResponseType.Ok;
            }
        }
        
        /// <summary>
        /// Warning-icon variant of ShowErrorMessage without informative text; always returns false.
        /// </summary>
        public static bool ShowWarningMessage(string message)
        {
            SplashScreenManager.HideSplashScreen();

            using (Gtk.MessageDialog md = new(GetCurrentModalWindow(), Gtk.DialogFlags.Modal, Gtk.MessageType.Warning,
                       Gtk.ButtonsType.Ok, false, "{0}", message))
            {
                md.Run();
                md.Destroy();
            }

            return false;
        }

        #region Migrated
        
        /// <summary>
        /// Blocks the calling thread. Under one second it is a single plain sleep. Otherwise it
        /// sleeps in whole seconds and checks ApplicationManager.IsClosing after each one, stopping
        /// early on shutdown.
        /// </summary>
        public static void Sleep(int sleepTime)
        {
            if (sleepTime <= 0)
            {
                return;
            }

            if (sleepTime < 1000)
            {
                System.Threading.Thread.Sleep(sleepTime);
            }
            else
            {
                // Integer division: 2500 ms gives two one-second sleeps, 2000 ms in total, and the
                // 500 ms remainder is not slept.
                var tenthOfSecond = sleepTime / 1000;
                for (var i = 0; i < tenthOfSecond; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    if (ApplicationManager.IsClosing)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// On Accept, the info is reset and refilled from the window. The window's
        /// CanConfigureLater decides between marking it preconfigured without a key and storing the
        /// raw key as configured. Any other response leaves info untouched and returns false.
        /// </summary>
        public static bool ConfigureGoogleAuthenticator(Business.TwoFactorInfo info, bool canConfigureLater)
        {
            Client.Windows.TwoFactorAuthentication.GoogleAuthenticatorFactorWindow w = new Client.Windows.TwoFactorAuthentication.GoogleAuthenticatorFactorWindow(canConfigureLater);

            w.AccountName = info.AccountName;
            w.SetQRCodeImage();

            if (w.Run () == (int) Gtk.ResponseType.Accept)
            {
                info.Reset();
                info.AccountName = w.AccountName;

                if (w.CanConfigureLater)
                {
                    info.IsPreConfigured = true;
                    info.IsConfigured = false;
                }
                else
                {
                    info.Key = w.RawKey;
                    info.IsConfigured = true;
                    info.IsPreConfigured = false;
                }

                info.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;

                w.Destroy ();

                return true;
            }
        
            w.Destroy ();

            return false;
        }

        /// <summary>
        /// Unlike ConfigureGoogleAuthenticator, this does not reset the info. Only the account
        /// name, key, type and IsConfigured change, and IsPreConfigured keeps its earlier value. A
        /// null accountName leaves the window's own name.
        /// </summary>
        public static bool ConfigureGoogleAuthenticatorPreconfigured(Business.TwoFactorInfo userTwoFactorInfo, string accountName = null)
        {
            Client.Windows.TwoFactorAuthentication.GoogleAuthenticatorFactorWindow w = new Client.Windows.TwoFactorAuthentication.GoogleAuthenticatorFactorWindow(false);

            if (accountName != null)
            {
                w.AccountName = accountName;
            }

            w.SetQRCodeImage();

            if (w.Run() != (int)Gtk.ResponseType.Accept)
            {
                w.Destroy();
                return false;
            }

            userTwoFactorInfo.AccountName = w.AccountName;
            userTwoFactorInfo.Key = w.RawKey;
            userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.GoogleAuthenticator;
            userTwoFactorInfo.IsConfigured = true;

            w.Destroy();

            return true;
        }

        /// <summary>
        /// The window starts with the stored key. On Accept, the info is reset and either flagged
        /// preconfigured or given the window's key as configured. On any other response it is left
        /// as it was.
        /// </summary>
        public static bool ConfigureYubikey(Business.TwoFactorInfo info, bool canConfigureLater)
        {
            Client.Windows.TwoFactorAuthentication.YubikeyFactorWindow w = new Client.Windows.TwoFactorAuthentication.YubikeyFactorWindow(canConfigureLater);

            w.Yubikey = info.Key;
            
            if (w.Run() == (int) Gtk.ResponseType.Accept)
            {
                info.Reset();
                
                if (w.CanConfigureLater)
                {
                    info.IsPreConfigured = true;
                    info.IsConfigured = false;
                }
                else
                {
                    info.Key = w.Yubikey;
                    info.IsConfigured = true;
                    info.IsPreConfigured = false;
                }

                info.AuthenticationType = TwoFactorAuthenticationType.Yubikey;

                w.Destroy ();

                return true;
            }

            w.Destroy ();

            return false;
        }

        /// <summary>
        /// Sets only the key, the configured flag and the type; there is no reset and the account
        /// name does not change.
        /// </summary>
        public static bool ConfigureYubikeyPreconfigured(Business.TwoFactorInfo userTwoFactorInfo)
        {
            Client.Windows.TwoFactorAuthentication.YubikeyFactorWindow w = new Client.Windows.TwoFactorAuthentication.YubikeyFactorWindow();

            if (w.Run() != (int)Gtk.ResponseType.Accept)
            {
                w.Destroy();
                return false;
            }

            userTwoFactorInfo.Key = w.Yubikey;
            userTwoFactorInfo.IsConfigured = true;
            userTwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.Yubikey;
            w.Destroy();

            return true;
        }

        /// <summary>
        /// The account name is written into info before the dialog opens: from userName for user
        /// logins, otherwise from the data source's Duo user name. It therefore changes even when
        /// the dialog is canceled. dataSource must be non-null outside UserLogin mode.
        /// </summary>
        public static bool ConfigureDuo(Business.TwoFactorInfo info,
            bool canConfigureLater, Business.DataSources.BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode, Guid userId, string userName)
        {
            Client.Windows.TwoFactorAuthentication.DuoConfigurationWindow w = new Client.Windows.TwoFactorAuthentication.DuoConfigurationWindow(canConfigureLater, dataSource, twoFactorUsageMode, userId);

            if (twoFactorUsageMode == TwoFactorUsageMode.UserLogin)
            {
                info.AccountName = userName;
            }
            else
            {
                info.AccountName = dataSource.DuoUsername;
            }
            
            w.AccountName = info.AccountName;

            // Here Ok, not Accept as in the Google Authenticator and Yubikey windows, confirms the
            // setup; Destroy runs in finally on every path.
            try
            {
                if (w.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return false;
                }

                info.Reset();
                info.AccountName = w.AccountName;
                
                if (w.CanConfigureLater)
                {
                    info.IsPreConfigured = true;
                    info.IsConfigured = false;
                }
                else
                {
                    info.Key = w.Key;
                    info.IsPreConfigured = false;
                    info.IsConfigured = true;
                }

                info.AuthenticationType = TwoFactorAuthenticationType.Duo;
                
                return true;
            }
            finally
            {
                w.Destroy ();
            }
        }

        /// <summary>
        /// Only the key is updated, and only on Ok; the account name and flags stay as they were.
        /// </summary>
        public static bool ConfigureDuoPreconfigured(Business.TwoFactorInfo info, Business.DataSources.BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode, Guid userId)
        {
            Client.Windows.TwoFactorAuthentication.DuoConfigurationWindow w = new Client.Windows.TwoFactorAuthentication.DuoConfigurationWindow(false, dataSource, twoFactorUsageMode, userId);

            w.AccountName = info.AccountName;

            try
            {
                if (w.Run () != (int) Gtk.ResponseType.Ok)
                {
                    return false;
                }

                info.Key = w.Key;

                return true;
            }
            finally
            {
                w.Destroy ();
            }
        }

        /// <summary>
        /// Maps WinForms icons to GTK message types: Hand and Exclamation give Error, Asterisk
        /// gives Info, Question gives Question, anything else gives Other. WinForms Warning equals
        /// Exclamation, so Warning also shows as Error, and None shows as Other. Returns true only
        /// for Yes.
        /// </summary>
        public static bool ShowConfirmationMessage(string message, bool defaultYesButton = false, System.Windows.Forms.MessageBoxIcon messageBoxIcon = System.Windows.Forms.MessageBoxIcon.Asterisk)
        {
            Gtk.MessageType type = Gtk.MessageType.Question;
            
            switch (messageBoxIcon)
            {
                case System.Windows.Forms.MessageBoxIcon.Hand: type = Gtk.MessageType.Error; break;
                case System.Windows.Forms.MessageBoxIcon.Asterisk: type = Gtk.MessageType.Info; break;
                case System.Windows.Forms.MessageBoxIcon.Question: type = Gtk.MessageType.Question; break;
                case System.Windows.Forms.MessageBoxIcon.Exclamation: type = Gtk.MessageType.Error; break;
                default:
                    type = Gtk.MessageType.Other;
                    break;
            }
            
            SplashScreenManager.HideSplashScreen();
            
            using (Gtk.MessageDialog md = new(GetCurrentModalWindow(), Gtk.DialogFlags.Modal, type, Gtk.ButtonsType.YesNo, false, "{0}", message))
            {
                var dlgRet = md.Run();
                md.Destroy();

                return dlgRet == (int)Gtk.ResponseType.Yes;
            }

        }

        /// <summary>
        /// The entered code is returned as both Passphrase and Key, together with the
        /// trust-this-device choice; anything but Ok is Canceled.
        /// </summary>
        public static Core.ISharePasswordResult ShowGoogleAuthenticatorLogin(string account)
        {
            Client.Windows.TwoFactorAuthentication.GoogleAuthenticatorLoginWindow window = new Client.Windows.TwoFactorAuthentication.GoogleAuthenticatorLoginWindow() { Account = account };

            try
            {
                if (window.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return new SharePasswordResult { Canceled = true };
                }

                return new SharePasswordResult
                {
                    Canceled = false,
                    Passphrase = window.Key,
                    Key = window.Key,
                    TrustThisDevice = window.TrustThisDevice
                };
            }
            finally
            {
                window.Destroy();
            }
        }

        /// <summary>
        /// Same result shape as the authenticator login, with the Yubikey value in both Passphrase
        /// and Key.
        /// </summary>
        public static Core.ISharePasswordResult ShowYubikeyLogin()
        {
            Client.Windows.TwoFactorAuthentication.YubikeyLoginWindow window = new Client.Windows.TwoFactorAuthentication.YubikeyLoginWindow();

            try
            {
                if (window.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return new SharePasswordResult {Canceled = true};
                }

                return new SharePasswordResult
                {
                    Canceled = false,
                    Passphrase = window.Yubikey,
                    Key = window.Yubikey,
                    TrustThisDevice = window.TrustThisDevice
                };
            }
            finally
            {
                window.Destroy();
            }
        }
        
        /// <summary>
        /// When canCancel is false, the cancel button is disabled and closing the window
        /// (DeleteEvent) runs it again, so it cannot be dismissed that way; any other response ends
        /// the loop. True only for Ok.
        /// </summary>
        public static bool ShowChangePassword(Business.DataSources.SecuritySubDataSource securitySubDataSource, Business.Entities.UserEntity user = null, bool isCustomUser = false, bool canCancel = true)
        {
            var window = new Client.Windows.Login.ChangePasswordWindow(securitySubDataSource, isCustomUser, user);
            window.EnableCancelButton = canCancel;

            try
            {
                int dlgResult;

                do
                {
                    dlgResult = window.Run();
                } while (!canCancel && dlgResult == (int)Gtk.ResponseType.DeleteEvent);

                return dlgResult == (int)Gtk.ResponseType.Ok;
            }
            finally
            {
                window.Destroy();
            }
        }

        public static string ShowPasswordGenerator() => ShowPasswordGenerator(false);

        /// <summary>
        /// Returns the selected password only on Accept, otherwise an empty string.
        /// </summary>
        public static string ShowPasswordGenerator(bool withSelectButton, Business.PasswordComplexity complexity = null)
        {
            var window = new Client.Windows.PasswordGenerator.PasswordGeneratorWindow(withSelectButton, complexity);
            string password = string.Empty;

            if (window.Run() == (int) Gtk.ResponseType.Accept)
            {
                password = window.SelectedPassword;
            }

            window.Destroy();

            return password;
        }

        /// <summary>
        /// The password is read before Destroy; anything but Ok returns Canceled with no
        /// passphrase.
        /// </summary>
        public static Core.ISharePasswordResult ShowOnePasswordLogin(string database)
        {
            Client.Windows.OnePasswordPassphraseWindow window = new Client.Windows.OnePasswordPassphraseWindow() { Database = database };

            if (window.Run() != (int)Gtk.ResponseType.Ok)
            {
                window.Destroy();
                return new SharePasswordResult { Canceled = true };
            }

            string password = window.Password;

            window.Destroy();
            return new SharePasswordResult { Canceled = false, Passphrase = password };
        }

        public static bool ShowOnePasswordMyAccountSettings()
        {
            Client.Windows.MyAccountSettings.OnePasswordMyAccountSettingWindow w = new Client.Windows.MyAccountSettings.OnePasswordMyAccountSettingWindow();
            var dlgResult = (Gtk.ResponseType)w.Run();
            w.Destroy();

            return dlgResult == Gtk.ResponseType.Ok;
        }

        public static bool ShowBitwardenMyAccountSettings()
        {
            Client.Windows.MyAccountSettings.BitWardenMyAccountSettingsWindow w = new Client.Windows.MyAccountSettings.BitWardenMyAccountSettingsWindow();

            try
            {
                return w.Run() == (int)Gtk.ResponseType.Ok;
            }
            finally
            {
                w.Destroy();
            }
        }
        
        public static void ShowUpdateAvailable(Version version, string versionHistoryUrl, bool isBeta)
        {
            using (Client.Windows.UpdateAvailableWindow window = new Client.Windows.UpdateAvailableWindow(version, versionHistoryUrl))
            {
                window.Run();
                window.Destroy();
            }
        }

        /// <summary>
        /// Same flow as ShowUserLogin, but with the Secret Server title and icon. Only the Cancel
        /// response sets Cancel; any other ending, such as closing the window, returns the field
        /// values with Cancel false.
        /// </summary>
        public static Services.IUserLoginResult ShowSecretServerLogin(string userName, string domain, string password)
        {
            Client.Views.Login.UserLoginView view = new(null);
            try
            {
                bool cancel = false;

                view.Title = Properties.UIResources.gbSecretServerCredentials;
                view.Image = Services.Extensions.ToPixbuf(ImageResources.CredentialSecretServerSmall);
                view.Password = password;
                view.Domain = domain;
                view.Username = userName;

                if (view.Run() == (int)Gtk.ResponseType.Cancel)
                {
                    cancel = true;
                }

                string usedDomain = view.Domain;
                string usedUserName = view.Username;
                string usedPassword = view.Password;

                UserLoginResult ret = new()
                {
                    Cancel = cancel,
                    Domain = usedDomain,
                    UserName = usedUserName,
                    Password = usedPassword
                };

                return ret;
            }
            finally
            {
                view.Destroy();
            }
        }

        /// <summary>
        /// Prefills the view, then returns whatever the fields hold after Run; Cancel is true only
        /// for the Cancel response.
        /// </summary>
        public static Services.IUserLoginResult ShowUserLogin(string userName, string domain, string password)
        {
            Client.Views.Login.UserLoginView view = new(null);

            try
            {
                bool cancel = false;

                view.Password = password;
                view.Domain = domain;
                view.Username = userName;

                if (view.Run() == (int)Gtk.ResponseType.Cancel)
                {
                    cancel = true;
                }

                string usedDomain = view.Domain;
                string usedUserName = view.Username;
                string usedPassword = view.Password;

                UserLoginResult ret = new UserLoginResult
                {
                    Cancel = cancel,
                    Domain = usedDomain,
                    UserName = usedUserName,
                    Password = usedPassword
                };

                return ret;
            }
            finally
            {
                view.Destroy();
            }
        }

        /// <summary>
        /// Rows are sorted by Name, ignoring case, before display. Ok yields the LayoutCode of the
        /// chosen row, None yields an empty string, and any other response leaves null. The method
        /// returns true for Ok and None.
        /// </summary>
        public static bool ShowKeyboardSelector(out string keyboardLayout)
        {
            keyboardLayout = null;

            Core.DataTable table = Kernel.RDPService.GetKeyboardLayoutDataTable();
            table.Rows.Sort((x, y) => string.Compare((string)x["Name"], (string)y["Name"], StringComparison.OrdinalIgnoreCase));

            Client.Windows.Select.KeyboardSelectionWindow window = new(table);

            int res = window.Run();
            if (res == (int)Gtk.ResponseType.Ok)
            {
                keyboardLayout = (string)window.Keyboard["LayoutCode"];
            }
            else if (res == (int)Gtk.ResponseType.None)
            {
                keyboardLayout = string.Empty;
            }

            window.Destroy();

            return keyboardLayout != null;
        }

        public static void ShowModuleNotLicensed(Business.ProductLicense.ProductTypes productType)
        {
            Client.Windows.ModuleNotLicensedWindow wnd = new(productType);
            wnd.Run();
            wnd.Destroy();
        }
        
        /// <summary>
        /// Builds the message from the application name with " Free" removed and from the
        /// Enterprise edition label.
        /// </summary>
        public static bool ShowFeatureNotSupported()
        {
            return ShowFeatureNotSupported(string.Format(Properties.MsgResources.ThisFeatureIsOnlyAvailableInXYEdition, ApplicationManager.ApplicationName.Replace(" Free", string.Empty),
                Kernel.RegistrationService.GetEditionLabel(ApplicationEdition.Enterprise)));
        }

        /// <summary>
        /// Yes leads to RegistrationManager.Buy and No to RequestTrial; Close or any other response
        /// does nothing. Always returns false.
        /// </summary>
        public static bool ShowFeatureNotSupported(string message)
        {
            Client.Windows.Messages.YesNoCancelMessageDialog md = new(null, message, Properties.UIResources.butBuyEnterpriseEdition, Properties.UIResources.butRequestTrial, Properties.UIResources.butClose);
            
            int dlgRet = md.Run();

            switch ((Gtk.ResponseType)dlgRet)
            {
                case Gtk.ResponseType.No:
                {
                    RegistrationManager.RequestTrial();
                    break;
                }

                case Gtk.ResponseType.Yes:
                {
                    RegistrationManager.Buy();
                    break;
                }
            }

            md.Destroy();

            return false;
        }

        /// <summary>
        /// Returns the selected host on Accept, otherwise an empty string.
        /// </summary>
        public static string SelectHost(Core.IWindow window = null)
        {
            string result = string.Empty;
            Client.Windows.Select.SelectComputerWindow wnd = new();

            if (wnd.Run() == (int) Gtk.ResponseType.Accept)
            {
                result = wnd.SelectedHost;
            }

            wnd.Destroy();

            return result;
        }
        
        /// <summary>
        /// Only Ok returns the entered comment and ticket number; any other response returns
        /// Canceled with both left null.
        /// </summary>
        public static Core.ILogOpenConnectionComment ShowConnectionLogOpenConnectionCommentView(string connectionName, bool commentIsRequired, bool ticketNumberIsRequired, bool isOpenCredentialComment)
        {
            Client.Windows.ConnectionLogOpenConnectionCommentWindow window = new(isOpenCredentialComment, false)
            {
                Name = connectionName,
                IsRequired = commentIsRequired,
                IsTicketRequired = ticketNumberIsRequired
            };

            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new LogOpenConnectionComment { Canceled = true };
                }

                return new LogOpenConnectionComment
                {
                    Canceled = false,
                    Message = window.Comment,
                    TicketNumber = window.TicketNumber
                };

            }
            finally
            {
                window.Destroy();
            }
        }

        /// <summary>
        /// Shows an existing log entry's ticket and open comment; the response is ignored.
        /// </summary>
        public static void ShowConnectionLogOpenPrompt(Business.Entities.ConnectionLogEntity connectionLog)
        {
            Client.Windows.ConnectionLogOpenConnectionCommentWindow window = new(false, true)
            {
                Name = connectionLog.ConnectionName,
                TicketNumber = connectionLog.TicketNumber,
                Comment = connectionLog.Prompt
            };

            window.Run();
            window.Destroy();
        }

        /// <summary>
        /// An existing ticket number locks the ticket field, and the end time shown is the current
        /// time. Cancel returns (null, logTicketNumber), so the caller keeps the original ticket;
        /// Ok returns the comment and the ticket from the window.
        /// </summary>
        public static (string, string) ShowConnectionLogCloseConnectionCommentView(string connectionName, DateTime startDate, string logTicketNumber, bool commentIsRequired, bool ticketNumberIsRequired)
        {
            Client.Windows.ConnectionLogCloseConnectionCommentWindow window = new(startDate, DateTime.Now, false)
            {
                Name = connectionName,
                IsRequired = commentIsRequired,
                IsTicketRequired = ticketNumberIsRequired,
                TicketNumber = logTicketNumber
            };

            if (!string.IsNullOrEmpty(logTicketNumber))
            {
                window.DisableEditTicketNumber();
            }

            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return (null, logTicketNumber);
                }

                return (window.Comment, window.TicketNumber);
            }
            finally
            {
                window.Destroy();
            }
        }

        /// <summary>
        /// Shows the stored close comment and ticket with the log's own start and end times;
        /// nothing is returned.
        /// </summary>
        public static void ShowConnectionLogClosePrompt(Business.Entities.ConnectionLogEntity connectionLog)
        {
            Client.Windows.ConnectionLogCloseConnectionCommentWindow window = new(connectionLog.StartDateTime, connectionLog.EndDateTime, true)
            {
                Name = connectionLog.ConnectionName,
                TicketNumber = connectionLog.TicketNumber,
                Comment = connectionLog.ClosePrompt
            };
            
            window.Run();
            window.Destroy();
        }

        /// <summary>
        /// Result carrier for editing the open comment of an existing log entry.
        /// </summary>
        private class ConnectionLogResult : Services.IConnectionLogResult
        {
            public bool Canceled { get; set; }
            public string Message { get; set; }
            public string TicketNumber { get; set; }
        }

        /// <summary>
        /// A null log entry is treated as canceled and no window opens. Otherwise the window starts
        /// with the stored comment and ticket, and Ok returns the edited values.
        /// </summary>
        public static Services.IConnectionLogResult ShowEditConnectionLogOpenConnectionComment(Business.Entities.ConnectionLogEntity connectionLog)
        {
            if (connectionLog == null)
            {
                return new ConnectionLogResult
                {
                    Canceled = true
                };
            }

            Client.Windows.ConnectionLogOpenConnectionCommentWindow window = new(false, false)
            {
                Name = connectionLog.ConnectionName,
                Comment = connectionLog.Prompt,
                TicketNumber = connectionLog.TicketNumber
            };

            try
            {
                if (window.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return new ConnectionLogResult { Canceled = true };
                }

                return new ConnectionLogResult
                {
                    Canceled = false,
                    Message = window.Comment,
                    TicketNumber = window.TicketNumber
                };
            }
            finally
            {
                window.Destroy();
            }
        }

        /// <summary>
        /// Empty text is replaced by the log file's contents when that file exists. Only the
        /// Internal setting opens the viewer window. System and Both open the application logs
        /// through ActionManager, so Both does not show the internal viewer.
        /// </summary>
        public static void ShowLogFile(string text, string fileName, bool scrollToEnd, bool canClear)
        {
            if (string.IsNullOrEmpty(text) && File.Exists(FileManager.LogFileName))
            {
                text = Utils.FileUtils.ReadAllText(FileManager.LogFileName);
            }

            if (OptionManager.Options.LocalLogRecord == LocalLogRecordType.Internal)
            {
                Client.Windows.ViewLogWindow viewLogWindow = new(text, fileName, scrollToEnd, canClear);
                viewLogWindow.Run();
                viewLogWindow.Destroy();
            }

            if (OptionManager.Options.LocalLogRecord is LocalLogRecordType.System or LocalLogRecordType.Both)
            {
                ActionManager.ApplicationLogs();
            }
        }
        
        /// <summary>
        /// Returns the typed password whatever response closed the window.
        /// </summary>
        public static string ShowLoginPassword(string title, Drawing.Image icon, string passwordLabel = null)
        {
            using (Client.Windows.Login.LoginPasswordWindow window = new(title, icon, passwordLabel))
            {
                window.Run();
                string password = window.Password;
                window.Destroy();
                return password;
            }
        }

        /// <summary>
        /// Each extension becomes the pattern "*." + ext, so ["txt", "csv"] gives *.txt and *.csv.
        /// Without a starting folder, the user profile is used. File names are read before Destroy,
        /// and the action runs only on Accept; a null action is allowed.
        /// </summary>
        public static void ShowOpenPanel(string[] extensions, bool multipleSelection, Action<string[]> action, string startingFolder = null)
        {
            Gtk.FileChooserDialog fp = new(string.Empty, GetCurrentModalWindow(), Gtk.FileChooserAction.Open, Properties.UIResources.lblCancel, Gtk.ResponseType.Cancel,  Properties.UIResources.lblOpen, Gtk.ResponseType.Accept)
            {
                Filter = new Gtk.FileFilter(),
                SelectMultiple = multipleSelection,
            };

            if (!string.IsNullOrEmpty(startingFolder))
            {
                fp.SetCurrentFolder(startingFolder);
            }
            else
            {
                fp.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            }

            Array.ForEach(extensions, ext => fp.Filter.AddPattern("*." + ext));

            int result = fp.Run();
            string[] filenames = fp.Filenames;
            fp.Destroy();

            if (result != (int)Gtk.ResponseType.Accept)
            {
                return;
            }

            action?.Invoke(filenames);
        }

        /// <summary>
        /// Returns the typed user name and password whatever response closed the view.
        /// </summary>
        public static (string, string) ShowLoginUsernamePassword(string title, Drawing.Image icon)
        {
            using (Client.Views.Login.LoginUsernamePasswordView view = new(title, icon))
            {
                view.Run();
                string username = view.Username;
                string password = view.Password;
                view.Destroy();
                return (username, password);
            }
        }

        /// <summary>
        /// Runs the window again until it returns Accept. Cancel destroys it and returns null, and
        /// every other response shows it again.
        /// </summary>
        public static Business.EmailInfo ShowRDMOSendDBSchemaMessageView(Business.EmailInfo emailInfo, string body, Core.IWindow window)
        {
            Client.Windows.RDMO.RDMOSendSchemaMessageWindow wnd = new(emailInfo, body, window);
            
            int dlgResult;
            
            do
            {
                dlgResult = wnd.Run();

                if (dlgResult == (int) Gtk.ResponseType.Cancel)
                {
                    wnd.Destroy();
                    return null;
                }
            }
            while (dlgResult != (int)Gtk.ResponseType.Accept);

            Business.EmailInfo result = wnd.EmailInfo;

            wnd.Destroy();

            return result;
        }

        /// <summary>
        /// Always starts in the user profile folder with defaultFileName prefilled; the callback
        /// runs only on Accept and may be null.
        /// </summary>
        public static void ShowSavePanel(string[] extensions, string defaultFileName, Action<string> fileSelected)
        {
            Gtk.FileChooserDialog savePanel = new Gtk.FileChooserDialog(string.Empty, GetCurrentModalWindow(),
                Gtk.FileChooserAction.Save, Properties.UIResources.lblCancel, Gtk.ResponseType.Cancel,  Properties.UIResources.lblSave, Gtk.ResponseType.Accept);
            savePanel.Filter = new Gtk.FileFilter();

            savePanel.CurrentName = defaultFileName;
            savePanel.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            Array.ForEach(extensions, ext => savePanel.Filter.AddPattern("*." + ext));

            int result = savePanel.Run();
            string filename = savePanel.Filename;
            savePanel.Destroy();

            if (result != (int)Gtk.ResponseType.Accept)
            {
                return;
            }

            fileSelected?.Invoke(filename);
        }

        /// <summary>
        /// Returns false unless the form is the GTK main window. A withdrawn (hidden) window is
        /// shown again before Present. Turning KeepAbove on and straight off raises the window over
        /// others without leaving it pinned.
        /// </summary>
        public static bool RestoreApplication(Forms.IMainForm mainForm, bool forceMaximize)
        {
            Client.Windows.MainWindow wnd = mainForm as Client.Windows.MainWindow;

            if (wnd == null)
            {
                return false;
            }

            if (forceMaximize)
            {
                wnd.Maximize();
            }

            if ((wnd.GetMainWindow().State).HasFlag(Gdk.WindowState.Withdrawn))
            {
                wnd.Show();
            }

            wnd.Present();
            wnd.KeepAbove = true;
            wnd.KeepAbove = false;

            return true;
        }
        
        /// <summary>
        /// Runs the picker through Kernel.UIService.Invoke and reads the outcome from locals set
        /// inside the delegate. groupName must not be null, and a leading private-vault prefix is
        /// stripped before display. Accept returns the selected credential; any other response
        /// makes this throw UserCancelConnectionException once Invoke returns.
        /// </summary>
        public static Business.Connection ShowSelectCredentialsFromList(Business.Connection[] credentials, string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch)
        {
            Business.Connection filteredConnection = null;
            bool canceled = false;

            Kernel.UIService.Invoke(delegate
            {
                if (groupName.StartsWith("(PrivateVault)\\", StringComparison.InvariantCulture))
                {
                    groupName = groupName.Replace("(PrivateVault)\\", string.Empty);
                }

                Client.Windows.Select.SelectCredentialWindow selectCredentialWindow = new(credentials, null, groupName, true, true, true, false)
                {
                    HideSharedCredentials = (promptFromPrivateVault && PrivateConnectionManager.IsCurrent) || (!string.IsNullOrEmpty(groupName) && groupName.StartsWith("(PrivateVault)\\", StringComparison.InvariantCulture))
                };

                try
                {
                    if (selectCredentialWindow.Run() == (int) Gtk.ResponseType.Accept)
                    {
                        filteredConnection = selectCredentialWindow.SelectedConnection;
                        return;
                    }

                    canceled = true;
                }
                finally
                {
                    selectCredentialWindow.Destroy();
                }
            });

            if (canceled)
            {
                throw new Business.UserCancelConnectionException();
            }

            return filteredConnection;
        }

        /// <summary>
        /// The passphrase is read before Destroy but is returned only for Ok.
        /// </summary>
        public static Core.ISharePasswordResult ShowSharePasswordPrompt()
        {
            Client.Views.Login.PromptSharePasswordView view = new();
            var dlgRet = view.Run();
            string passphrase = view.Passphrase;
            view.Destroy();

            if (dlgRet == (int)Gtk.ResponseType.Ok)
            {
                return new SharePasswordResult
                {
                    Canceled = false,
                    Passphrase = passphrase,
                };

            }

            return new SharePasswordResult
            {
                Canceled = true
            };
        }
        
        /// <summary>
        /// The view runs inside ThreadManager.Invoke, which assigns the result. The value returned
        /// is whatever has been assigned when Invoke returns, starting as canceled.
        /// RememberCredentials is always false in the result.
        /// </summary>
        public static Services.ISQLServerLoginResult ShowSQLServerLogin(string userName, bool userNameEditable, string database, string domain, bool integratedSecurity,
            bool isOfflinePrompt = false, bool isUnlockMode = false, bool rememberCredentialsVisible = true)
        {
            Client.Views.Login.SQLServerLoginView view = new(userName, userNameEditable, database, domain, integratedSecurity,
                isOfflinePrompt, isUnlockMode, rememberCredentialsVisible);

            Services.ISQLServerLoginResult result = new SQLServerLoginResult
            {
                Cancel = true
            };

            ThreadManager.Invoke(delegate
            {
                // Writes the managed thread id that the login view runs on to the silent error
                // log.
                LogManager.LogSilentError("SQLServerLoginView Run from " + System.Threading.Thread.CurrentThread.ManagedThreadId.ToString(), true);

                if (view.Run() == (int) Gtk.ResponseType.Ok)
                {
                    result = new SQLServerLoginResult
                    {
                        Cancel = false,
                        Domain = view.Domain,
                        Password = view.Password,
                        RememberCredentials = false,
                        UserName = view.UserName
                    };
                }

                view.Destroy();
            });

            return result;
        }

        /// <summary>
        /// The first repository is passed as the initial choice, so the sequence must hold at least
        /// one item; an empty one throws IndexOutOfRangeException.
        /// </summary>
        public static Services.ISelectRepositoryResult ShowSelectRepository(IEnumerable<Business.Entities.RepositoryEntity> repositories)
        {
            var repositoriesArray = repositories.ToArray();
            Client.Windows.Select.SelectRepositoryWindow wnd = new(repositoriesArray, repositoriesArray[0]);

            try
            {
                if (wnd.Run() != (int) Gtk.ResponseType.Ok)
                {
                    return new SelectRepositoryResult {Canceled = true};
                }

                return new SelectRepositoryResult {Canceled = false, Repository = wnd.Repository};
            }
            finally
            {
                wnd.Destroy();
            }
        }

        /// <summary>
        /// Skipped entirely while another notification box is in use. Otherwise the popup is
        /// created and shown through ThreadManager.Invoke, positioned relative to parent.
        /// </summary>
        public static void ShowNotificationMessage(string message, Gtk.Widget parent)
        {
            if (Client.Views.Controls.NotificationBox.InUse)
            {
                return;
            }

            ThreadManager.Invoke(delegate
            {
                new Client.Views.Controls.NotificationBox(message)
                {
                    RelativeTo = parent
                }.Popup();
            });
        }
        
        /// <summary>
        /// Prefills the logged user name only when given; returns the filter options on Ok,
        /// otherwise null.
        /// </summary>
        public static Business.DataSources.LogFilter ShowUserActivityReportOptions(string loggedUserName)
        {
            Client.Windows.UserActivityReportOptionsWindow wnd = new();

            if (!string.IsNullOrEmpty(loggedUserName))
            {
                wnd.LoggedUserName = loggedUserName;
            }

            try
            {
                return wnd.Run() == (int) Gtk.ResponseType.Ok ? wnd.FilterOptions : null;
            }
            finally
            {
                wnd.Destroy();
            }
        }
        #endregion

        #region Utilities classes

        /// <summary>
        /// The private classes below implement the dialog result interfaces returned by the methods
        /// above; they only hold values and have no behaviour.
        /// </summary>
        private class LogOpenConnectionComment : Core.ILogOpenConnectionComment
        {
            public bool Canceled { get; set; }
            public string TicketNumber { get; set; }
            public string Message { get; set; }
        }

        private class HubOfflinePasswordResult : Core.IHubOfflinePasswordResult
        {
            public bool Canceled { get; set; }

            public byte[] PrivateKeyBytes { get; set; }
        }

        private class MYSQLLoginResult : Services.IMySQLLoginResult
        {
            public bool Cancel { get; set; }
            public System.Security.SecureString Password { get; set; }
            public string UserName { get; set; }
        }

        private class RDMSLoginResult : Services.IRDMSLoginResult
        {
            public bool Canceled { get; set; }
            public bool GoOffline { get; set; }
            public string Password { get; set; }
            public bool RememberPassword { get; set; }
            public string UserName { get; set; }
        }

        private class SharePasswordResult : Core.ISharePasswordResult
        {
            public bool Canceled { get; set; }
            public string Key { get; set; }
            public string Passphrase { get; set; }
            public bool TrustThisDevice { get; set; }
        }

        private class XmlMasterKeyResult : Services.IXmlMasterKeyResult
        {
            public bool Canceled { get; set; }
            public string MasterKey { get; set; }
        }

        private class SelectPasswordListEntryResult : Core.ISelectPasswordListEntryResult
        {
            public bool Canceled { get; set; }
            public Business.PasswordListItem Result { get; set; }
        }

        private class SQLServerLoginResult : Services.ISQLServerLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public bool RememberCredentials { get; set; }
            public string UserName { get; set; }
        }

        private class SelectRepositoryResult : Services.ISelectRepositoryResult
        {
            public bool Canceled { get; set; }
            public Business.Entities.RepositoryEntity Repository { get; set; }
        }

        private class UserLoginResult : Services.IUserLoginResult
        {
            public bool Cancel { get; set; }
            public string Domain { get; set; }
            public string Password { get; set; }
            public string UserName { get; set; }
        }

        #endregion
    }
}

/*
 * Gives the application one static entry point for the main form, view state, wait progress,
 * message boxes and sleeps, mostly forwarded to UIService. A few members add logic of their own.
 * The error detail overloads send their text to ShowErrorMessage, which picks the service overload
 * depending on whether a window is given. ShowGoOfflinePrompt turns the service's dialog result
 * into a bool. Calls that show wait progress should be matched with HideWaitProgress, since
 * showing and hiding are separate calls.
 */
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Drawing;
using System;
using Core;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class UIManager
    {
        internal static IMainForm FrmMain => UIService.FrmMain;
        /// <summary>
        /// The setter writes the service's flag, so setting it here changes what every other reader
        /// of MainFormCreated sees.
        /// </summary>
        internal static bool MainFormCreated
        {
            get { return UIService.MainFormCreated; }
            set { UIService.MainFormCreated = value; }
        }

        internal static ViewMode ViewMode => UIService.ViewMode;

        internal static void HideWaitProgress()
        {
            UIService.HideWaitProgress();
        }

        internal static void RefreshView()
        {
            UIService.RefreshView();
        }

        internal static void ResetLabels()
        {
            UIService.ResetLabels();
        }

        internal static bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
        {
            return UIService.RestoreApplication(mainForm, forceMaximize);
        }

        internal static void ShowAsteriskMessage(string message, IWindow inWindow = null)
        {
            UIService.ShowAsteriskMessage(message, inWindow);
        }

        /// <summary>
        /// Both actions are passed to the service, which decides how they run; the DialogResult it
        /// returns is handed back unchanged.
        /// </summary>
        internal static DialogResult ShowCancellableWaitProgress(string message, Action action, Action cancelAction)
        {
            return UIService.ShowCancellableWaitProgress(message, action, cancelAction);
        }

        /// <summary>
        /// When only a message is given, C# picks this overload over the one with optional
        /// parameters, because it needs no default arguments; the other overload is used only when
        /// defaultYesButton or messageBoxIcon is passed.
        /// </summary>
        internal static bool ShowConfirmationMessage(string message)
        {
            return UIService.ShowConfirmationMessage(message);
        }

        internal static bool ShowConfirmationMessage(string message, bool defaultYesButton = false, MessageBoxIcon messageBoxIcon = MessageBoxIcon.Question)
        {
            return UIService.ShowConfirmationMessage(message, defaultYesButton, messageBoxIcon);
        }

        /// <summary>
        /// When called with one or two strings, C# picks this overload over the params one, so
        /// ShowErrorDetailMessage("m", "a") sets informativeText to "a" with no joining.
        /// </summary>
        internal static bool ShowErrorDetailMessage(string message, string informativeText = null, IWindow inWindow = null)
        {
            return ShowErrorMessage(message, informativeText, inWindow);
        }

        /// <summary>
        /// Used when three or more strings are given, or a string array: for ("Failed", "a", "b")
        /// the details become "a" + Environment.NewLine + "b" and are passed as informativeText,
        /// with no window.
        /// </summary>
        internal static bool ShowErrorDetailMessage(string message, params string[] detailsPerLine)
        {
            return ShowErrorMessage(message, String.Join(Environment.NewLine, detailsPerLine));
        }
        
        /// <summary>
        /// With a null inWindow, the two-argument service overload is called, so no window is
        /// passed at all rather than a null one.
        /// </summary>
        internal static bool ShowErrorMessage(string message, string informativeText = null, IWindow inWindow = null)
        {
            if (inWindow == null)
            {
                return UIService.ShowErrorMessage(message, informativeText);
            }
            else
            {
                return UIService.ShowErrorMessage(message, informativeText, inWindow);
            }
        }

        internal static bool ShowExpiredSubscriptionMessage()
        {
            return UIService.ShowExpiredSubscriptionMessage();
        }

        /// <summary>
        /// Returns true only when the service's unable-to-connect dialog returns DialogResult.Yes;
        /// No, Cancel or any other result gives false.
        /// </summary>
        internal static bool ShowGoOfflinePrompt(BaseConnectionDataSource connectionDataSource, Exception ex, string message, bool offlineModeAvailable = true, bool largeMode = false)
        {
            return UIService.ShowUnableToConnectToDataSource(connectionDataSource, ex, message, offlineModeAvailable, largeMode) == DialogResult.Yes;
        }

        internal static void ShowMessage(string message)
        {
            UIService.ShowMessage(message);
        }

        internal static bool ShowOKCancelConfirmationMessage(string message)
        {
            return UIService.ShowOKCancelConfirmationMessage(message);
        }

        internal static void ShowRDMOExpiredSubscriptionMessage(string message)
        {
            UIService.ShowRDMOExpiredSubscriptionMessage(message);
        }

        internal static void ShowValidationMessage(string message)
        {
            UIService.ShowValidationMessage(message);
        }

        internal static void ShowWaitProgress(string message)
        {
            UIService.ShowWaitProgress(message);
        }

        /// <summary>
        /// The delay is passed to the service unchanged; the other overload leaves it to the
        /// service.
        /// </summary>
        internal static void ShowWaitProgress(string message, int delay)
        {
            UIService.ShowWaitProgress(message, delay);
        }

        internal static void ShowWarningMessage(string message)
        {
            UIService.ShowWarningMessage(message);
        }

        /// <summary>
        /// Two overloads: this one passes no cancel text, and the next one also sets the cancel
        /// button text.
        /// </summary>
        internal static DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText)
        {
            return UIService.ShowYesNoCancelMessage(largeImage, message, yesText, noText);
        }

        internal static DialogResult ShowYesNoCancelMessage(Image largeImage, string message, string yesText, string noText, string cancelText)
        {
            return UIService.ShowYesNoCancelMessage(largeImage, message, yesText, noText, cancelText);
        }

        internal static DialogResult ShowYesNoQuestionMessage(string message)
        {
            return UIService.ShowYesNoQuestionMessage(message);
        }

        /// <summary>
        /// Goes through UIService rather than Thread.Sleep, so any UI handling during the wait is
        /// left to the service.
        /// </summary>
        internal static void Sleep(int sleepTime)
        {
            UIService.Sleep(sleepTime);
        }
    }
}

/*
 * Gates the application behind a password prompt. The Unlock button is disabled while an
 * application password is required and the field is empty. Unlocking passes the entered text to
 * LockService, and only on success does the window hide and run the workload given at
 * construction. Cancel marks the application as closing and shuts it down instead.
 */
using Client.Helpers;
using Client.Resources;
using System;
using Action = System.Action;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Client.Controls;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Properties;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Client.Windows.Login
{
    public partial class ApplicationLoginWindow : BaseWindow
    {
        [Builder.Object]
        private readonly Button butUnlock;
        [Builder.Object]
        private readonly SizeGroup sgPassword;

        private readonly PasswordEntry txtPassword;
        private readonly Action workload;

        public ApplicationLoginWindow(Action workload) : this(workload, BuilderHelper.CreateBuilder())
        {
        }

        private void SetControlStates()
        {
            // Enabled whenever no application password is configured, so an empty field can still
            // unlock; otherwise it needs at least one character.
            this.butUnlock.Sensitive = !LockService.CanLockWithApplicationPassword || !string.IsNullOrEmpty(txtPassword.Password);
        }

        /// <summary>
        /// Runs on each edit of the password field, so the button state follows the text.
        /// </summary>
        protected void OnPasswordChange(object sender, System.EventArgs args)
        {
            this.SetControlStates();
        }

        protected void OnCancel(object sender, System.EventArgs args)
        {
            // The closing flag is set before Shutdown, so it is already visible while shutdown
            // runs.
            ApplicationManager.IsClosing = true;
            Daldevel.RemoteDesktopManager.Services.Application.Shutdown();
        }

        protected void OnUnlock(object sender, System.EventArgs args)
        {
            var password = txtPassword.Password;

            // Repeats the empty-password check, so unlocking is refused even if the handler is
            // reached with the button enabled.
            if (LockService.CanLockWithApplicationPassword && string.IsNullOrEmpty(password))
            {
                UIService.ShowValidationMessage(MsgResources.PleaseEnterThePassword);
                return;
            }

            // When no application password is configured, a failed unlock returns without any
            // message.
            if (!LockService.EnsureApplicationUnlocked(password))
            {
                if (LockService.CanLockWithApplicationPassword)
                {
                    UIService.ShowValidationMessage(MsgResources.InvalidPasswordEntered);
                }
                return;
            }

            // The window is only hidden, not destroyed, and the workload runs after a successful
            // unlock.
            this.Hide();
            this.workload?.Invoke();
        }
    }
}

/*
 * Keeps a modal wait open while a web authentication flow finishes. A one-second timer pulses the
 * progress bar and polls two flags. The dialog responds Ok when authentication reports complete
 * and Cancel when the device timeout is hit; completion is checked first, so it wins if both flags
 * are set. Either outcome stops the timer and is handed to ThreadManager. A user cancel closes the
 * timer and responds Cancel directly.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Timers;
using Action = System.Action;

namespace Client.Windows
{
    public class WaitingForLucidWindow : BaseModalDialog
    {
        #region Widgets 

        [Builder.ObjectAttribute] private readonly ProgressBar progressBar;

        #endregion

        private readonly System.Timers.Timer timer;

        public WaitingForLucidWindow() : this(BuilderHelper.CreateBuilder())
        {
            progressBar.Pulse();
            this.timer.Start();
        }

        private WaitingForLucidWindow(Builder builder) : base(builder.GetRawOwnedObject("WaitingForLucidWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            // Polls about once a second; Elapsed runs on a thread-pool thread, which is why the
            // responses below go through ThreadManager.
            timer = new Timer(1000);
            this.timer.Elapsed += Timer_Login_Tick;
        }

        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            this.progressBar.Pulse();

            // Checked before the timeout flag, so a completed authentication is reported as Ok
            // even if the timeout flag is also set.
            if (WebAuthentication.AuthenticationComplete)
            {
                this.timer.Enabled = false;
                this.timer.Close();

                ThreadManager.Invoke(new Action(() =>
                {
                    Respond(ResponseType.Ok);
                    Hide();
                }));
            }
            else if (WebAuthentication.DeviceTimeoutHit)
            {
                // The timeout path stops the timer the same way, so no further tick can queue a
                // second response.
                this.timer.Enabled = false;
                this.timer.Close();

                ThreadManager.Invoke(new Action(() =>
                {
                    // A timeout ends the dialog with the same Cancel response as a user cancel, so
                    // callers cannot tell the two apart from the response alone.
                    Respond(ResponseType.Cancel);
                    Hide();
                }));
            }
        }

        #region Events

        private void OnCancel(object sender, EventArgs e)
        {
            // Close stops and releases the timer, so no pending completion or timeout can queue a
            // response after this Cancel.
            timer.Close();
            Respond(ResponseType.Cancel);
            Hide();
        }

        #endregion
    }
}

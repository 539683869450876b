/*
 * Keeps a modal wait open while a Dropbox sign-in completes. A one-second timer pulses the
 * progress bar and polls for a non-empty access token. When the token appears, the timer is
 * stopped and the dialog responds Ok through ThreadManager. Cancel stops the timer and responds
 * Cancel. The public constructor starts the timer only after the private one has attached the
 * Elapsed handler.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using System;
using System.Timers;
using Action = System.Action;

namespace Client.Windows
{
    public class WaitingForDropboxWindow : BaseModalDialog
    {
        #region Widgets 

        [Builder.ObjectAttribute] private readonly ProgressBar progressBar;

        #endregion

        private readonly System.Timers.Timer timer;

        public WaitingForDropboxWindow() : this(BuilderHelper.CreateBuilder())
        {
            progressBar.Pulse();
            this.timer.Start();
        }

        private WaitingForDropboxWindow(Builder builder) : base(builder.GetRawOwnedObject("WaitingForDropboxWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // The interval is 1000 ms, so the token is checked about once a second. A
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not on the Gtk main
            // loop.
            timer = new Timer(1000);
            this.timer.Elapsed += Timer_Login_Tick;
        }

        private void Timer_Login_Tick(object sender, EventArgs e)
        {
            this.progressBar.Pulse();

            // While the token is null or empty, the tick only pulses the progress bar and waits
            // for the next tick.
            if (string.IsNullOrEmpty(DropBoxManager.DropboxAccessToken))
                return;

            // The timer is disabled and closed before the Ok is queued, so later ticks cannot
            // queue a second response.
            this.timer.Enabled = false;
            this.timer.Close();

            // The response and hide are handed to ThreadManager.Invoke because this handler runs
            // on the timer's thread.
            ThreadManager.Invoke(new Action(() =>
            {
                Respond(ResponseType.Ok);
                Hide();
            }));
        }

        #region Events

        private void OnCancel(object sender, EventArgs e)
        {
            // Stops polling before responding, so a token that arrives later cannot trigger an Ok
            // after the Cancel.
            timer.Enabled = false;
            timer.Close();
            Respond(ResponseType.Cancel);
            Hide();
        }

        #endregion
    }
}

/*
 * Shows a short-lived warning popover that fades away on its own. Popup shows it and starts a
 * 2-second timer. Either that timer or a click on the popover starts a fade that lowers Opacity by
 * 0.1 every 100 ms, about ten steps, and then hides it. The static InUse flag is shared by all
 * instances and is set true on construction and false in OnDestroyed.
 */
using System;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Controls {
    public class NotificationBox : Gtk.Popover {
        #region Variables
        [Gtk.Builder.Object] private readonly Gtk.Label lblText = null;
        [Gtk.Builder.Object] private readonly Gtk.Image imgWarning = null;

        private System.Timers.Timer timer;
        private System.Timers.Timer fadeOutTimer;
        #endregion

        #region Constructors
        public NotificationBox(string message) : this(message, BuilderHelper.CreateBuilder(@"Views/Controls/NotificationBox.cs")) { }
        private NotificationBox(string message, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainWidget")) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            InUse = true;
            lblText.Text = message;
            imgWarning.Pixbuf = (Gdk.Pixbuf)ImageResources.WarningLarge;
            ButtonPressEvent += StartFadeOut;
        }
        #endregion

        #region System.Boolean
        public static bool InUse {
            get;
            private set;
        }
        #endregion

        public new void Popup() {
            base.Popup();

            timer = new System.Timers.Timer(2000);
            timer.Elapsed += StartFadeOut;
            timer.Start();
        }

        /// <summary>
        /// Expects Popup to have created the timer first. The press handler is removed so a later
        /// click cannot start a second fade.
        /// </summary>
        private void StartFadeOut(object sender, EventArgs args) {
            timer.Stop();
            timer.Close();

            ButtonPressEvent -= StartFadeOut;

            fadeOutTimer = new System.Timers.Timer(100);
            fadeOutTimer.Elapsed += OnFadeOutTick;
            fadeOutTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread of System.Timers.Timer, which is why Hide is handed to
        /// ThreadManager.Invoke rather than called directly.
        /// </summary>
        private void OnFadeOutTick(object sender, System.Timers.ElapsedEventArgs args) {
            Opacity -= 0.1;

            if (Opacity == 0) {
                fadeOutTimer.Stop();
                fadeOutTimer.Close();
                ThreadManager.Invoke(Hide, false);
            }
        }

        private void OnClosed(object sender, EventArgs args) {
            // Clears the anchor widget, then destroys the popover once it has closed.
            RelativeTo = null;
            Destroy();
        }

        private void OnDestroyed(object sender, EventArgs args) {
            InUse = false;
        }
    }
}

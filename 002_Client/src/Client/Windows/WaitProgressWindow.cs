using Client.Helpers;
using System;

namespace Client.Windows
{
    /// <summary>
    /// A message with a pulsing progress bar, shown while the program works.
    /// </summary>
    public class WaitProgressWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblMessage;
        [Gtk.Builder.Object] private readonly Gtk.ProgressBar progressBar;

        #endregion

        private bool pulsing;

        public WaitProgressWindow(string message) : this(message, BuilderHelper.CreateBuilder())
        {
        }

        private WaitProgressWindow(string message, Gtk.Builder builder) : base(builder.GetRawOwnedObject("WaitProgressWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblMessage.Text = message ?? string.Empty;

            this.Shown += this.OnWindowShown;
            this.Hidden += this.OnWindowHidden;
        }

        private bool Pulse()
        {
            if (!this.pulsing)
            {
                return false;
            }

            this.progressBar.Pulse();
            return true;
        }

        #region Events

        private void OnWindowShown(object sender, EventArgs args)
        {
            if (this.pulsing)
            {
                return;
            }

            this.pulsing = true;
            GLib.Timeout.Add(100, this.Pulse);
        }

        private void OnWindowHidden(object sender, EventArgs args)
        {
            this.pulsing = false;
        }

        #endregion
    }
}

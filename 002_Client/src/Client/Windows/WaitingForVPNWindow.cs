using Client.Helpers;
using System;
using System.Diagnostics;

namespace Client.Windows
{
    /// <summary>
    /// Waits the given number of seconds for a VPN to come up, with a progress bar: Ok when the time is over, Cancel when the user stops waiting.
    /// </summary>
    public class WaitingForVPNWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblMessage;
        [Gtk.Builder.Object] private readonly Gtk.ProgressBar progressBar;

        #endregion

        private readonly int waitTime;
        private readonly Stopwatch stopwatch = new Stopwatch();
        private bool finished;

        public WaitingForVPNWindow(int waitTime) : this(waitTime, BuilderHelper.CreateBuilder())
        {
        }

        private WaitingForVPNWindow(int waitTime, Gtk.Builder builder) : base(builder.GetRawOwnedObject("WaitingForVPNWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.waitTime = Math.Max(0, waitTime);
            this.UpdateProgress();

            this.Shown += this.OnWindowShown;
        }

        public string CustomMessage
        {
            get => this.lblMessage.Text;
            set => this.lblMessage.Text = value ?? string.Empty;
        }

        private void Finish(Gtk.ResponseType response)
        {
            if (this.finished)
            {
                return;
            }

            this.finished = true;
            this.stopwatch.Stop();
            this.Respond(response);
            this.Hide();
        }

        private bool Tick()
        {
            if (this.finished)
            {
                return false;
            }

            this.UpdateProgress();

            if (this.stopwatch.Elapsed.TotalSeconds >= this.waitTime)
            {
                this.Finish(Gtk.ResponseType.Ok);
                return false;
            }

            return true;
        }

        private void UpdateProgress()
        {
            double elapsed = Math.Min(this.stopwatch.Elapsed.TotalSeconds, this.waitTime);
            this.progressBar.Fraction = this.waitTime == 0 ? 1 : elapsed / this.waitTime;
            this.progressBar.Text = $"{Math.Ceiling(this.waitTime - elapsed)} s";
        }

        #region Events

        private void OnWindowShown(object sender, EventArgs args)
        {
            if (this.stopwatch.IsRunning || this.finished)
            {
                return;
            }

            this.stopwatch.Start();
            GLib.Timeout.Add(100, this.Tick);
        }

        private void OnBtnCancelClicked(object sender, EventArgs args)
        {
            this.Finish(Gtk.ResponseType.Cancel);
        }

        #endregion
    }
}

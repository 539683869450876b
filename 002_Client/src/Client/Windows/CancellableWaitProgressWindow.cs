using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Threading;

namespace Client.Windows
{
    /// <summary>
    /// Runs an action in the background behind a message and a pulsing progress bar: Ok when it ends, Cancel (after the cancel action) when the user stops it.
    /// </summary>
    public class CancellableWaitProgressWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblMessage;
        [Gtk.Builder.Object] private readonly Gtk.ProgressBar progressBar;

        #endregion

        private readonly Action action;
        private readonly Action cancelAction;
        private bool started;
        private bool finished;

        public CancellableWaitProgressWindow(string message, Action action, Action cancelAction) : this(message, action, cancelAction, BuilderHelper.CreateBuilder())
        {
        }

        private CancellableWaitProgressWindow(string message, Action action, Action cancelAction, Gtk.Builder builder) : base(builder.GetRawOwnedObject("CancellableWaitProgressWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.action = action;
            this.cancelAction = cancelAction;
            this.lblMessage.Text = message ?? string.Empty;

            this.Shown += this.OnWindowShown;
        }

        private void Finish(Gtk.ResponseType response)
        {
            if (this.finished)
            {
                return;
            }

            this.finished = true;
            this.Respond(response);
            this.Hide();
        }

        private bool Pulse()
        {
            if (this.finished)
            {
                return false;
            }

            this.progressBar.Pulse();
            return true;
        }

        private void RunAction()
        {
            try
            {
                this.action?.Invoke();
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
            }
            finally
            {
                ThreadManager.Invoke(() => this.Finish(Gtk.ResponseType.Ok), false, true);
            }
        }

        #region Events

        private void OnWindowShown(object sender, EventArgs args)
        {
            if (this.started)
            {
                return;
            }

            this.started = true;
            GLib.Timeout.Add(100, this.Pulse);
            new Thread(this.RunAction) { IsBackground = true }.Start();
        }

        private void OnBtnCancelClicked(object sender, EventArgs args)
        {
            if (this.finished)
            {
                return;
            }

            this.cancelAction?.Invoke();
            this.Finish(Gtk.ResponseType.Cancel);
        }

        #endregion
    }
}

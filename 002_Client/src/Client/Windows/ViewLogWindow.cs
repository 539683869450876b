using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.IO;

namespace Client.Windows
{
    /// <summary>
    /// Shows a log (or any text) read-only; it can scroll to the end and, when allowed, clear the log file.
    /// </summary>
    public class ViewLogWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.TextView txtLog;
        [Gtk.Builder.Object] private readonly Gtk.Button btnClear;

        #endregion

        private readonly string fileName;

        public ViewLogWindow(string text, string fileName = null, bool scrollToEnd = false, bool canClear = false) : this(text, fileName, scrollToEnd, canClear, BuilderHelper.CreateBuilder())
        {
        }

        private ViewLogWindow(string text, string fileName, bool scrollToEnd, bool canClear, Gtk.Builder builder) : base(builder.GetRawOwnedObject("ViewLogWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.fileName = fileName;
            this.txtLog.Buffer.Text = text ?? string.Empty;
            this.btnClear.Visible = canClear;

            if (!string.IsNullOrEmpty(fileName))
            {
                this.Title = System.IO.Path.GetFileName(fileName);
            }

            if (scrollToEnd)
            {
                Gtk.TextMark end = this.txtLog.Buffer.CreateMark(null, this.txtLog.Buffer.EndIter, false);
                this.txtLog.ScrollToMark(end, 0, false, 0, 0);
            }
        }

        public void SetMonospace()
        {
            this.txtLog.OverrideFont(Pango.FontDescription.FromString("Monospace"));
        }

        #region Events

        private void OnBtnClearClicked(object sender, EventArgs args)
        {
            try
            {
                if (!string.IsNullOrEmpty(this.fileName) && File.Exists(this.fileName))
                {
                    File.WriteAllText(this.fileName, string.Empty);
                }

                this.txtLog.Buffer.Text = string.Empty;
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);

                using (Gtk.MessageDialog md = new Gtk.MessageDialog(this, Gtk.DialogFlags.Modal, Gtk.MessageType.Error, Gtk.ButtonsType.Ok, false, "{0}", ex.Message))
                {
                    md.Run();
                    md.Destroy();
                }
            }
        }

        private void OnBtnCloseClicked(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Close);
            this.Hide();
        }

        #endregion
    }
}

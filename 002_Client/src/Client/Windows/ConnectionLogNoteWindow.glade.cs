/*
 * Modal dialog for a single connection log note, exposed through Message. Ok becomes sensitive
 * only while the text has non-whitespace content.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;

namespace Client.Windows
{
    public partial class ConnectionLogNoteWindow : BaseModalDialog
    {
        [Gtk.Builder.Object]
        readonly Gtk.Label lblTitle;
        [Gtk.Builder.Object]
        readonly Gtk.TextView txtNotes;
        [Gtk.Builder.Object]
        readonly Gtk.Button butOk;

        public ConnectionLogNoteWindow(bool readOnly = false) : this(BuilderHelper.CreateBuilder())
        {
            // This runs after the builder constructor has bound the widgets. Read-only mode
            // disables the text view and swaps in the view-comment title.
            if (readOnly)
            {
                this.txtNotes.Sensitive = false;
                this.lblTitle.Text = UIResources.lblViewEntryComment;
            }
        }

        private ConnectionLogNoteWindow(Gtk.Builder b) : base(b.GetRawOwnedObject("MainWidget"))
        {
            b.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string Message
        {
            get => this.txtNotes.Buffer.Text;
            // Null is stored as empty text, so the buffer never receives null.
            set => this.txtNotes.Buffer.Text = value ?? string.Empty;
        }

        private void OnNoteChange(object sender, EventArgs args)
        {
            // Recomputed on each text change; for example, a note of three spaces leaves Ok
            // disabled.
            this.butOk.Sensitive = !string.IsNullOrWhiteSpace(this.txtNotes.Buffer.Text);
        }
    }
}

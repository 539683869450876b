/*
 * Modal dialog for the comment and ticket number recorded when a connection closes. The
 * constructor fills the start and end fields, then either locks the inputs for viewing or offers
 * the most recent saved close comment. Setting IsRequired or IsTicketRequired, or changing the
 * comment or ticket, reruns SetControlStates. That method enables Ok only when every required
 * field is non-blank and enables Cancel only when nothing is required. Ok stores a non-blank,
 * editable comment in the close-prompt MRU list and saves options before responding.
 */
using Client.Helpers;
using Client.Views;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;

namespace Client.Windows
{
    public partial class ConnectionLogCloseConnectionCommentWindow : BaseModalDialog
    {
        [Gtk.Builder.Object]
        readonly Gtk.Label lblTitle;

        [Gtk.Builder.Object]
        readonly Gtk.Entry txtName;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtStart;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtEnd;
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtTicketNumber;
        [Gtk.Builder.Object]
        readonly Gtk.TextView txtComment;
        [Gtk.Builder.Object]
        readonly Gtk.Button butCancel;
        [Gtk.Builder.Object]
        readonly Gtk.Button butOk;
        [Gtk.Builder.Object]
        readonly Gtk.Button butLastComment;

        /// <summary>
        /// Both flags start false, and the constructor never calls SetControlStates. Until a caller
        /// sets a property or the text changes, Ok and Cancel keep the sensitivity that the layout
        /// gives them.
        /// </summary>
        private bool isRequired = false;
        private bool isTicketRequired = false;

        public ConnectionLogCloseConnectionCommentWindow(DateTime? startDateTime, DateTime? endDateTime, bool readOnly = false) : this(startDateTime, endDateTime, readOnly, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionLogCloseConnectionCommentWindow(DateTime? startDateTime, DateTime? endDateTime, bool readOnly, Gtk.Builder b) : base(b.GetRawOwnedObject("MainWidget"))
        {
            b.Autoconnect(this);
            BuilderHelper.Translate(this);

            if (readOnly)
            {
                this.lblTitle.Text = UIResources.lblViewEntryComment;
                this.txtComment.Sensitive = false;
                this.txtTicketNumber.Sensitive = false;
                this.butLastComment.Visible = false;
            }
            else
            {
                // The button is usable only when the MRU list has a non-empty first entry, and its
                // tooltip previews that text.
                this.butLastComment.Sensitive = !string.IsNullOrEmpty(OptionManager.OptionExtension.LastClosePromptMru.First);
                if (this.butLastComment.Sensitive)
                {
                    this.butLastComment.TooltipText = OptionManager.OptionExtension.LastClosePromptMru.First;
                }
            }

            this.txtStart.Text = startDateTime.ToText();
            this.txtEnd.Text = endDateTime.ToText();
        }

        public string Comment
        {
            get => this.txtComment.Buffer.Text;
            set => this.txtComment.Buffer.Text = value;
        }
        public bool IsRequired
        {
            get => this.isRequired;
            set
            {
                this.isRequired = value;
                this.SetControlStates();
            }
        }
        public bool IsTicketRequired
        {
            get => this.isTicketRequired;
            set
            {
                this.isTicketRequired = value;
                this.SetControlStates();
            }
        }

        public string Name
        {
            get => this.txtName.Text;
            set => this.txtName.Text = value;
        }

        public string TicketNumber
        {
            get => this.txtTicketNumber.Text;
            set => this.txtTicketNumber.Text = value;
        }

        /// <summary>
        /// Null, empty or whitespace-only text counts as empty. A comment made only of line breaks
        /// and spaces therefore does not satisfy a required field.
        /// </summary>
        private static bool IsEmpty(string s)
        {
            return s == null || string.IsNullOrEmpty(s.Replace("\r\n", " ").Trim());
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Cancel);
            this.Hide();
        }

        private void OnCommentChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnLastComment(object sender, EventArgs args)
        {
            this.txtComment.Buffer.Text = OptionManager.OptionExtension.LastClosePromptMru.First;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Only an editable, non-blank comment is remembered, so a read-only view never writes
            // to the MRU list or saves options.
            if (!IsEmpty(Comment) && this.txtComment.Sensitive)
            {
                OptionManager.OptionExtension.LastClosePromptMru.Add(Comment);
                OptionManager.SaveOptionExtension();
            }

            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }

        private void OnTicketChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void SetControlStates()
        {
            // Example: with isRequired true, isTicketRequired false and the comment "  ", the
            // first clause is false and Ok is disabled; typing "done" enables it. Cancel is
            // disabled whenever either field is required, so the user must finish with Ok.
            this.butOk.Sensitive = (!IsEmpty(Comment) || !this.isRequired) && (!IsEmpty(TicketNumber) || !this.isTicketRequired);
            this.butCancel.Sensitive = !this.isRequired && !this.isTicketRequired;
        }
    }
}

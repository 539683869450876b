using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Client.Windows.RDMO
{
    /// <summary>
    /// The message that goes with a data source schema sent to support: sender, subject and text; Send answers Accept.
    /// </summary>
    public class RDMOSendSchemaMessageWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Entry txtFrom;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtSubject;
        [Gtk.Builder.Object] private readonly Gtk.TextView txtBody;

        #endregion

        public RDMOSendSchemaMessageWindow(EmailInfo emailInfo, string body, Core.IWindow window) : this(emailInfo, body, window, BuilderHelper.CreateBuilder())
        {
        }

        private RDMOSendSchemaMessageWindow(EmailInfo emailInfo, string body, Core.IWindow window, Gtk.Builder builder) : base(builder.GetRawOwnedObject("RDMOSendSchemaMessageWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            if (window is Gtk.Window parent)
            {
                this.TransientFor = parent;
            }

            this.EmailInfo = emailInfo ?? new EmailInfo();
            this.txtFrom.Text = this.EmailInfo.From ?? string.Empty;
            this.txtSubject.Text = this.EmailInfo.Subject ?? string.Empty;
            this.txtBody.Buffer.Text = body ?? this.EmailInfo.Body ?? string.Empty;
        }

        public EmailInfo EmailInfo { get; private set; }

        #region Events

        private void OnBtnSendClicked(object sender, EventArgs args)
        {
            if (string.IsNullOrWhiteSpace(this.txtFrom.Text))
            {
                this.txtFrom.GrabFocus();
                return;
            }

            this.EmailInfo.From = this.txtFrom.Text.Trim();
            this.EmailInfo.Subject = this.txtSubject.Text;
            this.EmailInfo.Body = this.txtBody.Buffer.Text;

            this.Respond(Gtk.ResponseType.Accept);
            this.Hide();
        }

        private void OnBtnCancelClicked(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Cancel);
            this.Hide();
        }

        #endregion
    }
}

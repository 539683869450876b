/*
 * Modal prompt that shows a message about an SSH fingerprint and turns the user's choice into a
 * dialog response: Ok to authorize once, Accept to authorize and remember, and Cancel for both
 * cancel and abort. Because of that, callers cannot tell cancel from abort by the response alone.
 * Each handler hides the dialog after responding.
 */
using System;
using Gtk;

namespace Client.Windows.Messages
{
    public class SSHFingerprintRegistrationSelection : BaseModalDialog
    {
        [Builder.Object] private readonly Button butAbandonTheConnection;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butCarryOnConnectingWithoutRegisteringTheFingerprint;
        [Builder.Object] private readonly Button butRegisterFingerprintAndCarryOnConnecting;
        [Builder.Object] private readonly Image imgDialog;
        [Builder.Object] private readonly Label lblMessage;

        public SSHFingerprintRegistrationSelection(string message) : this(message,  Helpers.BuilderHelper.CreateBuilder()) { }

        private SSHFingerprintRegistrationSelection(string message, Builder builder) : base(builder.GetRawOwnedObject("MainWidow"))
        {
            builder.Autoconnect(this);
            Helpers.BuilderHelper.Translate(this);

            // Stored separately from the label; setting Message later does not update lblMessage.
            Message = message;

            lblMessage.Text = message;
        }

        public string Message { get; set; }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }

        /// <summary>
        /// Ok distinguishes a one-time authorization from Accept below.
        /// </summary>
        private void OnButAuthorizeOneTime(object sender, EventArgs args)
        {
            Respond(ResponseType.Ok);
            Hide();
        }

        private void OnButAuthorizeAndRemember(object sender, EventArgs args)
        {
            Respond(ResponseType.Accept);
            Hide();
        }

        private void OnButAbortConnection(object sender, EventArgs args)
        {
            Respond(ResponseType.Cancel);
            Hide();
        }
    }
}

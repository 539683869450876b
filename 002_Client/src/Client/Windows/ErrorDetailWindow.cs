using Client.Helpers;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Shows an exception: its message, and its full text (type, message, stack trace, inner exceptions) below.
    /// </summary>
    public class ErrorDetailWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblMessage;
        [Gtk.Builder.Object] private readonly Gtk.TextView txtDetails;

        #endregion

        public ErrorDetailWindow(Exception exception) : this(exception, BuilderHelper.CreateBuilder())
        {
        }

        private ErrorDetailWindow(Exception exception, Gtk.Builder builder) : base(builder.GetRawOwnedObject("ErrorDetailWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblMessage.Text = exception?.Message ?? string.Empty;
            this.txtDetails.Buffer.Text = exception?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Shows the window and waits until the user closes it.
        /// </summary>
        public new void Show()
        {
            this.Run();
        }

        #region Events

        private void OnBtnCloseClicked(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Close);
            this.Hide();
        }

        #endregion
    }
}

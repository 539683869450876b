using Client.Helpers;
using System;

namespace Client.Windows
{
    /// <summary>
    /// A message from the system, with a box to not show it again.
    /// </summary>
    public class SystemMessageWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblMessage;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkDontShowAgain;

        #endregion

        public SystemMessageWindow(string message) : this(message, BuilderHelper.CreateBuilder())
        {
        }

        private SystemMessageWindow(string message, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SystemMessageWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblMessage.Text = message ?? string.Empty;
        }

        public bool DontShowAgain => this.chkDontShowAgain.Active;

        #region Events

        private void OnBtnOkClicked(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Ok);
            this.Hide();
        }

        #endregion
    }
}

/*
 * Gate dialog shown before a connection: it displays the connection events' prompt message and
 * responds Ok only when the typed passcode equals the configured one, while Cancel responds
 * without any check.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using System;

namespace Client.Windows
{
    public partial class BeforeConnectionPromptMessageWindow : BaseModalDialog
    {
        [Gtk.Builder.Object]
        readonly Gtk.Entry txtPasscode;

        [Gtk.Builder.Object]
        readonly Gtk.Label lblMessage;

        [Gtk.Builder.Object]
        readonly Gtk.Image imgMain;

        private readonly ConnectionEvents connectionEvents;

        public BeforeConnectionPromptMessageWindow(ConnectionEvents connectionEvents) : this(connectionEvents, BuilderHelper.CreateBuilder())
        {
        }

        private BeforeConnectionPromptMessageWindow(ConnectionEvents connectionEvents, Gtk.Builder b) : base(b.GetRawOwnedObject("MainWidget"))
        {
            b.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connectionEvents = connectionEvents;
            this.Title = string.Empty;
            // Autoconnect must run first so that lblMessage is bound before the message text is
            // assigned to it.
            this.lblMessage.Text = this.connectionEvents.BeforeConnectionPromptMessage;

            imgMain.Pixbuf = ImageManager.ApplicationLarge.ToPixbuf();
        }

        private void OnOk(object sender, EventArgs args)
        {
            // This is plain string equality. On a mismatch nothing responds, so the dialog stays
            // open and the user can type again or cancel.
            if (txtPasscode.Text == connectionEvents.BeforeConnectionPassCode)
            {
                Respond(Gtk.ResponseType.Ok);
            }
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Respond(Gtk.ResponseType.Cancel);
        }
    }
}

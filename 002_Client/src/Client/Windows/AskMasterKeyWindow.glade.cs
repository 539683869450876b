/*
 * Modal prompt that collects a master key: a builder loads the dialog and binds its image and
 * entry, and the Ok handler copies the typed text into MasterKey before responding, so callers
 * read that property after an Ok response.
 */
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Windows
{
    public partial class AskMasterKeyWindow : BaseModalDialog
    {
        [Gtk.Builder.Object]
        readonly Gtk.Image imgDatasourceLock;

        [Gtk.Builder.Object]
        readonly Gtk.Entry txtMasterKey;

        public AskMasterKeyWindow() : this(BuilderHelper.CreateBuilder())
        {
            // This runs after the chained constructor has autoconnected, so imgDatasourceLock is
            // already bound here.
            imgDatasourceLock.Pixbuf = (Gdk.Pixbuf)ImageResources.RibbonLockLarge;
        }

        private AskMasterKeyWindow(Gtk.Builder b) : base(b.GetRawOwnedObject("AskMasterKeyWindow"))
        {
            b.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        public string MasterKey { get; set; }

        private void OnCancel(object sender, System.EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Cancel);
            this.Hide();
        }

        private void OnBtnOkClicked(object sender, System.EventArgs args)
        {
            this.MasterKey = this.txtMasterKey.Text;
            this.Respond(Gtk.ResponseType.Ok);
        }
    }
}

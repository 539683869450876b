using Client.Helpers;
using Daldevel.RemoteDesktopManager.Kernel;
using System;

namespace Client.Windows
{
    /// <summary>
    /// The About box: the program's name and version.
    /// </summary>
    public class AboutWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblProductName;
        [Gtk.Builder.Object] private readonly Gtk.Label lblVersion;

        #endregion

        public AboutWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private AboutWindow(Gtk.Builder builder) : base(builder.GetRawOwnedObject("AboutWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblProductName.Text = ApplicationService.ApplicationName;
            this.lblVersion.Text = ApplicationService.Version ?? string.Empty;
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

using Client.Helpers;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Tells that a newer version of the program is available, with a link to its version history.
    /// </summary>
    public class UpdateAvailableWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblVersion;
        [Gtk.Builder.Object] private readonly Gtk.LinkButton lnkVersionHistory;

        #endregion

        public UpdateAvailableWindow(Version version, string versionHistoryUrl) : this(version, versionHistoryUrl, BuilderHelper.CreateBuilder())
        {
        }

        private UpdateAvailableWindow(Version version, string versionHistoryUrl, Gtk.Builder builder) : base(builder.GetRawOwnedObject("UpdateAvailableWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblVersion.Text = version?.ToString() ?? string.Empty;

            if (string.IsNullOrEmpty(versionHistoryUrl))
            {
                this.lnkVersionHistory.Visible = false;
            }
            else
            {
                this.lnkVersionHistory.Uri = versionHistoryUrl;
            }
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

using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Asks whether a new entry goes under the selected entry: Accept for yes, Reject for no, Cancel.
    /// </summary>
    public class AddEntryAsChildWindow : BaseModalDialog
    {
        #region Widgets

        [Gtk.Builder.Object] private readonly Gtk.Label lblConnectionName;

        #endregion

        public AddEntryAsChildWindow(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private AddEntryAsChildWindow(Connection connection, Gtk.Builder builder) : base(builder.GetRawOwnedObject("AddEntryAsChildWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.lblConnectionName.Text = connection?.Name ?? string.Empty;
        }

        #region Events

        private void OnBtnYesClicked(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Accept);
            this.Hide();
        }

        private void OnBtnNoClicked(object sender, EventArgs args)
        {
            this.Respond(Gtk.ResponseType.Reject);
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

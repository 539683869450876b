/*
 * Edits the free-text notes kept in a connection's meta information. The text is copied into the
 * text view when the page is built and copied back by Save. Both steps do nothing when the
 * connection is null or the user lacks the CanViewInformations right, and in that case Save
 * returns false.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.ViewModels.Connections.AssetSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.AssetSettings
{
    /// <inheritdoc cref="Gtk.Grid" />
    /// <summary>
    /// Represents the ConnectionAssetSettingsNotesView.
    /// </summary>
    public class ConnectionAssetSettingsNotesView : Gtk.Grid, ISettingPage
    {
        /// <summary>
        /// Text box allowing to display / enter the connection notes
        /// </summary>
        [Gtk.Builder.Object] private readonly Gtk.TextView txtNotes;

        private readonly Connection connection;

        /// <inheritdoc />
        public ConnectionAssetSettingsNotesView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionAssetSettingsNotesView(Connection connection, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            LoadSettings();
        }

        /// <inheritdoc />
        public bool Save()
        {
            // Returning false here makes the parent view stop saving its remaining pages.
            if (connection == null || !SecurityManager.CanViewInformations)
            {
                return false;
            }

            // The whole buffer text replaces the stored notes; an empty buffer stores an empty
            // string.
            connection.MetaInformation.Notes = txtNotes.Buffer.Text;
            return true;
        }

        private void LoadSettings()
        {
            if (connection == null || !SecurityManager.CanViewInformations)
            {
                return;
            }

            txtNotes.Buffer.Text = connection.MetaInformation.Notes;
        }
    }
}

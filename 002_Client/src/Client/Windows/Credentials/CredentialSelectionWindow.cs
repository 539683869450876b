using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Windows.Credentials
{
    /// <summary>
    /// Picks one of the given credential entries.
    /// </summary>
    public class CredentialSelectionWindow : BaseModalDialog
    {
        #region Constants
        private const int COLUMN_NAME = 0;
        private const int COLUMN_GROUP = 1;
        private const int COLUMN_ID = 2;
        #endregion

        #region Variables
        [Builder.Object] private readonly ListStore storeCredentials;
        [Builder.Object] private readonly TreeView tvCredentials;
        private readonly Connection[] connections;
        #endregion

        #region Constructors
        public CredentialSelectionWindow(Connection[] connections) : this(connections, BuilderHelper.CreateBuilder())
        {
        }

        private CredentialSelectionWindow(Connection[] connections, Builder builder) : base(builder.GetRawOwnedObject("CredentialSelectionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connections = connections ?? new Connection[0];
            foreach (Connection connection in this.connections.OrderBy(c => c.Group).ThenBy(c => c.Name))
            {
                this.storeCredentials.AppendValues(connection.Name, connection.Group ?? string.Empty, connection.ID.ToString());
            }
        }
        #endregion

        #region Properties
        public Connection SelectedConnection
        {
            get
            {
                if (!this.tvCredentials.Selection.GetSelected(out TreeIter iter))
                {
                    return null;
                }

                string id = (string)this.storeCredentials.GetValue(iter, COLUMN_ID);
                return this.connections.FirstOrDefault(c => c.ID.ToString() == id);
            }
        }
        #endregion

        #region Event Handlers
        private void OnTvCredentialsRowActivated(object sender, RowActivatedArgs args)
        {
            this.Respond(ResponseType.Accept);
        }
        #endregion
    }
}

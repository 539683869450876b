using System;
using System.Linq;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Client.Windows
{
    /// <summary>
    /// Opens a session of the chosen kind to a host typed in, without saving an entry.
    /// </summary>
    public class QuickConnectWindow : BaseModalDialog
    {
        #region Variables
        [Builder.Object] private readonly ComboBoxText cboType;
        [Builder.Object] private readonly Entry txtHost;
        private readonly ConnectionType[] types;
        #endregion

        #region Constructors
        public QuickConnectWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private QuickConnectWindow(Builder builder) : base(builder.GetRawOwnedObject("QuickConnectWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.types = ConnectionTypeService.Descriptors.Select(d => d.ConnectionType).Where(t => ConnectionDefinitionService.IsSessionType(new Connection { ConnectionType = t })).Distinct().ToArray();
            foreach (ConnectionType type in this.types)
            {
                this.cboType.AppendText(type.ToString());
            }

            this.cboType.Active = this.types.Length > 0 ? 0 : -1;
        }
        #endregion

        #region Event Handlers
        private void OnButConnectClicked(object sender, EventArgs e)
        {
            if (this.cboType.Active < 0 || string.IsNullOrWhiteSpace(this.txtHost.Text))
            {
                return;
            }

            Connection connection = ConnectionService.CreateConnectionInstance(this.types[this.cboType.Active], true);
            connection.Host = this.txtHost.Text.Trim();
            connection.Name = connection.Host;
            ConnectionService.OpenConnection(connection, OpenConnectionMode.Default);
            this.Respond(ResponseType.Ok);
        }
        #endregion
    }
}

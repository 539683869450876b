/*
 * Shows a modal dialog that embeds an SSH gateway configuration view, loads a gateway and
 * connection into it, and returns the edited gateway. The private constructor builds the dialog
 * from the builder's "MainWidget" object and connects its widgets and handlers. It then creates
 * the view, places it in the panel box and loads the gateway, so the view exists before any
 * handler can use it. After an Ok response, callers read GetSSHGateway, which keeps the original
 * ID or creates a new one.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Client.Views;
using Gtk;
using System;


namespace Client.Windows
{
    public class EditSSHGatewayWindow : BaseModalDialog
    {

        #region Widgets 

        [Builder.ObjectAttribute] private readonly Button butOk;
        [Builder.Object] private readonly Box boxTerminalAlgorithmSupportPanel;

        #endregion

        private readonly Connection loadedConnection = null;
        private readonly SSHGateway sshGateway = null;
        private readonly SSHGatewayConfigurationView sshGatewayConfigurationView = null;

        public EditSSHGatewayWindow(SSHGateway sshGateway, Connection connection) : this(sshGateway, connection, BuilderHelper.CreateBuilder())
        {
        }

        private EditSSHGatewayWindow(SSHGateway sshGateway, Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.loadedConnection = connection;
            this.sshGateway = sshGateway;
            this.sshGatewayConfigurationView = new Client.Views.SSHGatewayConfigurationView(loadedConnection);
            this.boxTerminalAlgorithmSupportPanel.Add(this.sshGatewayConfigurationView);
            LoadSSHGateway();
        }

        /// <summary>
        /// Builds the result from the view's current controls. If there is no gateway, or its ID is
        /// null or empty, the result gets a fresh GUID string, so a new gateway leaves with an ID.
        /// An edited gateway keeps its existing ID.
        /// </summary>
        public SSHGateway GetSSHGateway()
        {
            SSHGateway returnValue = this.sshGatewayConfigurationView.SaveConfiguration();
            
            if (this.sshGateway == null || string.IsNullOrEmpty(this.sshGateway.ID))
            {
                returnValue.ID = Guid.NewGuid().ToString();
                return returnValue;
            }

            returnValue.ID = this.sshGateway.ID;
            return returnValue;
        }

        #region Events

        private void OnOk(object sender, EventArgs args)
        {
            // The dialog responds Ok only when the view reports that its controls can be saved;
            // otherwise it stays open and nothing is returned.
            if (this.sshGatewayConfigurationView.CanSaveFromControls())
                this.Respond(ResponseType.Ok);
        }

        #endregion

        private void LoadSSHGateway()
        {
            this.sshGatewayConfigurationView.LoadConfiguration(this.sshGateway, this.loadedConnection);
        }
    }
}

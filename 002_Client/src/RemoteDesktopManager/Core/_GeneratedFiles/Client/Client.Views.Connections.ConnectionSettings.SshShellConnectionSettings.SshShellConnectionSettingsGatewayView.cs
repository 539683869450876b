/*
 * Manages an ordered list of SSH gateways for a shell connection. Each row of storeSSHGateway
 * holds host and port for display and the SSHGateway object itself in column 2. Add and edit open
 * EditSSHGatewayWindow and write its result into the store, while delete and the move handlers
 * change rows in place. Each handler that changes rows, the selection or the enable checkbox ends
 * by calling SetControlStates, so the buttons match the selected row's position. Save reads the
 * gateway objects back in row order and resets all single-gateway fields on the terminal.
 */
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public partial class SshShellConnectionSettingsGatewayView : BaseSshShellConnectionSettingsView
    {
        /// <summary>
        /// Column that holds the SSHGateway object; SshGatewaysList and OnEditSSHGateway read
        /// gateways only from here.
        /// </summary>
        const int SSH_GATEWAY_VALUE = 2;

        [Builder.ObjectAttribute]
        private readonly CheckButton chkUseSSHGateway;

        [Builder.ObjectAttribute]
        private readonly Frame frmSSHGatewayList;

        [Builder.ObjectAttribute]
        private readonly Button butEditSSHGateway;

        [Builder.ObjectAttribute]
        private readonly Button butDeleteSSHGateway;

        [Builder.ObjectAttribute]
        private readonly Button butMoveUpSSHGateway;

        [Builder.ObjectAttribute]
        private readonly Button butMoveDownSSHGateway;

        [Builder.ObjectAttribute]
        private readonly TreeView tvSSHGateway;

        [Builder.ObjectAttribute]
        private readonly ListStore storeSSHGateway;


        /// <summary>
        /// Kept so the add and edit dialogs can be given the connection being edited.
        /// </summary>
        private Connection connection;

        public SshShellConnectionSettingsGatewayView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// SetControlStates runs after loading, so the list frame and buttons start out matching
        /// the loaded checkbox and rows.
        /// </summary>
        private SshShellConnectionSettingsGatewayView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.connection = connection;
            
            LoadSettings(connection);
            
            SetControlStates();
        }

        /// <summary>
        /// Collects gateways in row order and skips any row whose column 2 is not an SSHGateway.
        /// The callback returns false so that Foreach continues through every row; returning true
        /// would stop it.
        /// </summary>
        private List<SSHGateway> SshGatewaysList
        {
            get
            {
                var gateways = new List<SSHGateway>();
                storeSSHGateway.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway gateway))
                    {
                        return false;
                    }

                    gateways.Add(gateway);
                    return false;
                });

                return gateways;
            }
        }
        
        /// <summary>
        /// Gateways are kept only when the checkbox is on and at least one row exists. For example,
        /// the checkbox on with an empty list saves UseSSHGateway false and an empty array. Every
        /// single-gateway host, credential and key field is then reset to empty or a fixed default,
        /// so the list alone describes the gateways.
        /// </summary>
        public override bool Save(Connection connection)
        {
            var gateways = SshGatewaysList;
            
            connection.Terminal.UseSSHGateway = chkUseSSHGateway.Active && gateways.Count > 0;
            connection.Terminal.SSHGateways = chkUseSSHGateway.Active && gateways.Count > 0 ? gateways.ToArray() : new SSHGateway[] { };
            connection.Terminal.SSHGatewayHost = string.Empty;
            connection.Terminal.SSHGatewayPort = 0;
            connection.Terminal.SSHGatewayUsername = string.Empty;
            connection.Terminal.SSHGatewayPassword = string.Empty;
            connection.Terminal.SSHGatewayCredentialSource = ToolCredentialSource.None;
            connection.Terminal.SSHGatewayCredentialConnectionID = string.Empty;
            connection.Terminal.SSHGatewayCredentialDynamicValue = string.Empty;
            connection.Terminal.SSHGatewayCredentialDynamicDescription = string.Empty;
            connection.Terminal.SSHGatewayCredentialConnectionGroup = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyType = PrivateKeyType.Connection;
            connection.Terminal.SSHGatewayPrivateKeyConnectionID = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyFileName = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyData = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyPassPhrase = string.Empty;
            connection.Terminal.SSHGatewayPrivateKeyPromptForPassPhrase = true;
            connection.Terminal.SSHGatewayPrivateVaultString = string.Empty;
            connection.Terminal.SSHGatewayPublicKeyValue = string.Empty;
            connection.Terminal.SSHGatewayPublicKeyComment = String.Empty;

            return true;
        }

        /// <summary>
        /// The frame follows the checkbox. With no selection, all four row buttons are disabled.
        /// Otherwise edit and delete are enabled, and up or down is enabled only when a
        /// neighbouring row exists. Copies of the iter are probed so the selected iter is left
        /// unchanged; for the first of three rows, up is off and down is on.
        /// </summary>
        void SetControlStates()
        {
            frmSSHGatewayList.Sensitive = chkUseSSHGateway.Active;

            if (!tvSSHGateway.Selection.GetSelected(out var iter))
            {
                butEditSSHGateway.Sensitive = false;
                butDeleteSSHGateway.Sensitive = false;
                butMoveUpSSHGateway.Sensitive = false;
                butMoveDownSSHGateway.Sensitive = false;
                return;
            }
            
            butEditSSHGateway.Sensitive = true;
            butDeleteSSHGateway.Sensitive = true;

            TreeIter previousIter = iter;
            TreeIter nextIter = iter;

            var previousValid = storeSSHGateway.IterPrevious(ref previousIter);
            var nextValid = storeSSHGateway.IterNext(ref nextIter);

            butMoveUpSSHGateway.Sensitive = previousValid;
            butMoveDownSSHGateway.Sensitive = nextValid;
        }

        /// <summary>
        /// The dialog starts from a new SSHGateway, and only an OK response appends a row. The
        /// finally block destroys the window on every path. The early return on cancel skips
        /// SetControlStates because nothing changed.
        /// </summary>
        private void OnAddSSHGateway(object sender, EventArgs args)
        {
            var window = new EditSSHGatewayWindow(new SSHGateway(), connection);

            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                var gateway = window.GetSSHGateway();

                storeSSHGateway.AppendValues(gateway.Host, gateway.Port, gateway);
            }
            finally
            {
                window.Destroy();
            }

            SetControlStates();
        }

        private void OnEditSSHGateway(object sender, EventArgs args)
        {
            // Acts only when a selected row holds a gateway; on OK the same row's three columns
            // are overwritten with the dialog's result.
            if (tvSSHGateway.Selection.GetSelected(out var iter) && storeSSHGateway.GetValue(iter, SSH_GATEWAY_VALUE) is SSHGateway gateway)
            {
                EditSSHGatewayWindow window = new EditSSHGatewayWindow(gateway, connection);

                try
                {
                    if (window.Run() == (int)ResponseType.Ok)
                    {
                        SSHGateway sshGateway = window.GetSSHGateway();

                        storeSSHGateway.SetValues(iter, sshGateway.Host, sshGateway.Port, sshGateway);
                    }
                }
                finally
                {
                    window.Destroy();
                }

                SetControlStates();
            }
        }

        /// <summary>
        /// The row is removed only after the user answers Yes to the warning; any other answer
        /// leaves the list untouched.
        /// </summary>
        private void OnDeleteSSHGateway(object sender, EventArgs args)
        {
            TreeIter iter;

            if (!tvSSHGateway.Selection.GetSelected(out  iter))
            {
                return;
            }

            if (UIManager.ShowYesNoWarningMessage(MsgResources.AreYouSureYouWantToDeleteTheSelectedItems) == System.Windows.Forms.DialogResult.Yes)
            {
                storeSSHGateway.Remove(ref iter);
                SetControlStates();
            }
        }

        /// <summary>
        /// Move Up is enabled only when a row exists above, so iter steps to that row and
        /// MoveBefore places the selected row ahead of it, swapping the two.
        /// </summary>
        private void OnMoveUpSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var treeIter))
            {
                return;
            }

            TreeIter iter = treeIter;

            storeSSHGateway.IterPrevious(ref iter);

            storeSSHGateway.MoveBefore(treeIter, iter);

            SetControlStates();
        }
        
        /// <summary>
        /// Mirror of move up: iter steps to the row below and MoveAfter places the selected row
        /// after it.
        /// </summary>
        private void OnMoveDownSSHGateway(object sender, EventArgs args)
        {
            if (!tvSSHGateway.Selection.GetSelected(out var treeIter))
            {
                return;
            }

            TreeIter iter = treeIter;

            storeSSHGateway.IterNext(ref iter);
            storeSSHGateway.MoveAfter(treeIter, iter);

            SetControlStates();
        }
        
        /// <summary>
        /// Refreshes button states for the newly selected row.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Refreshes state so the gateway frame follows the checkbox.
        /// </summary>
        private void OnConnectThroughSSHToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void AddSSHGatewayToStore(SSHGateway gateway)
        {
            storeSSHGateway.AppendValues(gateway.Host, gateway.Port.ToString(), gateway);
        }
    }
}

/*
 * Provides a GTK editor panel for VPN settings that link a connection to another existing session,
 * and is registered for three descriptor types. LoadInControls copies the connection's VPN flags
 * into check buttons and fills the force-localhost and visibility combos. RefreshVPNList fills the
 * session combo from either the engine list or the private-vault list, depending on
 * chkUsePrivateVault. SetControlStates recomputes visibility and sensitivity from those flags and
 * the chosen session, and Save writes the controls back into connection.VPN. Every read and write
 * goes through the connection given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Linux;
using Daldevel.RemoteDesktopManager.Services;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForTypeDescriptor(typeof(ExistingSessionVPNTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ExistingSSHVPNTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ExistingProxyTunnelVPNTypeDescriptor))]
    public class ExistingSessionVPNSettingsView : BaseVPNSettingsView
    {
        #region Constants

        /// <summary>
        /// Column indexes shared by the list stores: column 0 holds the display text and column 1
        /// holds the object or enum value; CurrentConnection and the LinkedSessionID getter use the
        /// literal 1 for the same column.
        /// </summary>
        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

        #endregion

        [Builder.Object]
        private readonly Button butBrowse;
        [Builder.Object]
        private readonly CheckButton chkUsePrivateVault;
        [Builder.Object]
        private readonly CheckButton chkUseOverSecureGateway;
        [Builder.Object]
        private readonly CheckButton chkUseDynamicPort;
        [Builder.Object]
        private readonly CheckButton chkOverrideVisibility;
        [Builder.Object]
        private readonly CheckButton chkOverrideParentParentHost;
        [Builder.Object]
        private readonly CheckButton chkForceAllowMultipleInstancesOfVpn;
        [Builder.Object]
        private readonly ComboBox cbCredentialSession;
        [Builder.Object]
        private readonly ComboBox cbForceLocalhost;
        [Builder.Object]
        private readonly ComboBox cbVPNVisibility;
        [Builder.Object]
        private readonly Image imgInfo;
        [Builder.Object]
        private readonly Image imgSession;
        [Builder.Object]
        private readonly Label lblForceLocalhost;
        [Builder.Object]
        private readonly ListStore storeCredentialSession;
        [Builder.Object]
        private readonly ListStore storeForceLocalHost;
        [Builder.Object]
        private readonly ListStore storeVPNVisibility;
        private readonly Connection connection;

        /// <summary>
        /// When true, the LinkedSessionID setter stays silent if no row matches; only
        /// OnUsePrivateVault sets it, and its finally block resets it.
        /// </summary>
        private bool disableNotFoundMessage;

        public ExistingSessionVPNSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Autoconnect binds the [Builder.Object] fields, so none of the widgets can be used before
        /// it runs.
        /// </summary>
        private ExistingSessionVPNSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.connection = connection;
        }

        public bool IsProxyTunnelOnly { get; set; }

        public bool IsSSHOnly { get; set; }

        public override VPNApplication Application => VPNApplication.ExistingSession;

        /// <summary>
        /// Reads the Connection from column 1 of the active session row, or returns null when no
        /// row is active.
        /// </summary>
        public Connection CurrentConnection
        {
            get
            {
                if (cbCredentialSession.GetActiveIter(out var selectedIter))
                {
                    return storeCredentialSession.GetValue(selectedIter, 1) as Connection;
                }

                return null;
            }
        }

        /// <summary>
        /// The getter returns the selected session's ID as text, or null when nothing is selected.
        /// </summary>
        private string LinkedSessionID
        {
            get
            {
                if (cbCredentialSession.GetActiveIter(out var selectedIter))
                {
                    return (storeCredentialSession.GetValue(selectedIter, 1) as Connection).ID.ToString();
                }

                return null;
            }
            set
            {
                // Clearing the selection first means that a null, empty or unmatched value leaves
                // no session selected, and Save would then store null.
                cbCredentialSession.Active = -1;

                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                var found = false;
                // Compares the ID strings ignoring case; returning true stops Foreach at the first
                // matching row.
                storeCredentialSession.Foreach((model, path, iter) =>
                {
                    if (!string.Equals((model.GetValue(iter, COMBO_BOX_VALUE) as Connection).ID.ToString(), value,
                            StringComparison.CurrentCultureIgnoreCase))
                    {
                        return false;
                    }

                    cbCredentialSession.SetActiveIter(iter);
                    found = true;
                    return true;
                });

                // A missing session shows a validation message unless OnUsePrivateVault has
                // suppressed it.
                if (found || disableNotFoundMessage)
                {
                    return;
                }

                UIManager.ShowValidationMessage(MsgResources.UnableToFindTheVPNSessionThisSettingWillBeLost);
            }
        }

        /// <summary>
        /// Secure gateway is only offered when a session is selected and counts as SSH, and the
        /// edited connection's type supports gateway usage for its non-embedded mode.
        /// </summary>
        private bool IsSecureGatewayAvailable =>
            CurrentConnection != null && connection != null && ConnectionTypeManager.SupportSecureGatewayUsage(connection.ConnectionType, !connection.OpenEmbedded) && IsSSHSelected;

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, an SSH shell always qualifies, while a
        /// Kubernetes shell qualifies only when its own VPN application is ExistingSession.
        /// </summary>
        private bool IsSSHSelected => CurrentConnection != null &&
                                      (CurrentConnection.ConnectionType == ConnectionType.SSHShell ||
                                       CurrentConnection.ConnectionType == ConnectionType.KubernetesShell && CurrentConnection.VPN.Application == VPNApplication.ExistingSession);

        /// <summary>
        /// The private-vault flag and the session ID are written before the two combo checks, so a
        /// false return still leaves those two values updated.
        /// </summary>
        public override bool Save()
        {
            // The private-vault choice is kept only when IsPrivate holds, even if the box was left
            // checked.
            connection.VPN.UsePrivateLinkedSession = chkUsePrivateVault.Active && IsPrivate;
            connection.VPN.ExistingSessionID = LinkedSessionID;

            if (!cbVPNVisibility.GetActiveIter(out var selectedIter))
            {
                return false;
            }

            // SetControlStates disables this combo while override is unchecked; in that case False
            // is saved whatever row is shown.
            connection.VPN.Visibility = (cbVPNVisibility.Sensitive) ? (DefaultBoolean) storeVPNVisibility.GetValue(selectedIter, COMBO_BOX_VALUE) : DefaultBoolean.False;
            connection.VPN.OverrideParent = chkOverrideParentParentHost.Active;
            connection.VPN.OverrideVisibility = chkOverrideVisibility.Active;
            connection.VPN.UseDynamicPort = chkUseDynamicPort.Active;

            if (!cbForceLocalhost.GetActiveIter(out var selectedIter2))
            {
                return false;
            }

            // With secure gateway checked, ForceLocalhostWithDynamicPort is saved as False and the
            // combo's row is ignored.
            connection.VPN.ForceLocalhostWithDynamicPort = chkUseOverSecureGateway.Active ? DefaultBoolean.False : (DefaultBoolean) storeForceLocalHost.GetValue(selectedIter2, COMBO_BOX_VALUE);
            // A box that is still checked but hidden because the gateway is unavailable saves as
            // false.
            connection.VPN.UseOverSecureGateway = chkUseOverSecureGateway.Active && IsSecureGatewayAvailable;
            connection.VPN.ForceAllowMultipleConnections = chkForceAllowMultipleInstancesOfVpn.Active;
            return true;
        }

        /// <summary>
        /// Values come from the connection held since construction; the parameter is not read. Both
        /// stores are cleared before they are populated, and each predicate marks the enum value
        /// that matches the saved setting.
        /// </summary>
        public override void LoadInControls(Connection connection)
        {
            chkOverrideVisibility.Active = this.connection.VPN.OverrideVisibility;
            chkUseDynamicPort.Active = this.connection.VPN.UseDynamicPort;
            chkUsePrivateVault.Active = this.connection.VPN.UsePrivateLinkedSession;
            chkOverrideParentParentHost.Active = this.connection.VPN.OverrideParent;
            chkUseOverSecureGateway.Active = this.connection.VPN.UseOverSecureGateway;
            chkForceAllowMultipleInstancesOfVpn.Active = this.connection.VPN.ForceAllowMultipleConnections;
            imgSession.Pixbuf = this.connection.SmallImage.ToPixbuf();

            storeForceLocalHost.Clear();
            storeVPNVisibility.Clear();
            cbForceLocalhost.PopulateLocalized<DefaultBoolean>(v => v == this.connection.VPN.ForceLocalhostWithDynamicPort);
            cbVPNVisibility.PopulateLocalized<DefaultBoolean>(v => v == this.connection.VPN.Visibility);
        }

        /// <summary>
        /// Rebuilds the session list from the source chosen by chkUsePrivateVault. IDs are compared
        /// exactly here, unlike the case-insensitive setter. If several rows match, the last one
        /// stays selected.
        /// </summary>
        public override void RefreshVPNList()
        {
            storeCredentialSession.Clear();

            var availableConnections = GetAvailableConnections();

            foreach (var availableConnection in availableConnections)
            {
                var iter = storeCredentialSession.AppendValues(availableConnection.ToString(), availableConnection);

                if (availableConnection.ID.ToString() == connection.VPN.ExistingSessionID)
                {
                    cbCredentialSession.SetActiveIter(iter);
                }
            }
        }

        /// <summary>
        /// Runs after every option change, through OnOptionModified, so the visibility and
        /// sensitivity of each control always follow the current check states and session.
        /// </summary>
        public override void SetControlStates()
        {
            base.SetControlStates();

            cbCredentialSession.Sensitive = true;
            butBrowse.Sensitive = true;
            // The info image is hidden when the list is narrowed to SSH-only or proxy-tunnel-only
            // entries.
            imgInfo.Visible = !IsSSHOnly && !IsProxyTunnelOnly;
            chkUsePrivateVault.Visible = IsPrivate;
            cbVPNVisibility.Sensitive = chkOverrideVisibility.Active;
            chkOverrideVisibility.Sensitive = true;

            // If both flags are set, the proxy tunnel image applied after this one is the one that
            // stays.
            if (IsSSHOnly)
            {
                imgSession.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSectionImage(SvgNames.Ssh);
            }

            if (IsProxyTunnelOnly)
            {
                imgSession.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSectionImage(SvgNames.ProxyTunnel);
            }

            // Counts a selected proxy tunnel as a match, and also a Kubernetes shell whose VPN
            // application is ExistingSSH.
            var isKubeCtlShell = CurrentConnection != null && (CurrentConnection.ConnectionType == ConnectionType.ProxyTunnel || CurrentConnection.ConnectionType == ConnectionType.KubernetesShell && CurrentConnection.VPN.Application == VPNApplication.ExistingSSH);
            // The chained assignment gives the label, the combo and the dynamic-port box one
            // shared visibility: (a session is selected and is SSH) or isKubeCtlShell.
            lblForceLocalhost.Visible = cbForceLocalhost.Visible = chkUseDynamicPort.Visible = CurrentConnection != null && IsSSHSelected || isKubeCtlShell;
            // The localhost combo is editable only with dynamic port on and secure gateway off,
            // which matches Save ignoring it when the gateway is on.
            cbForceLocalhost.Sensitive = chkUseDynamicPort.Active && !chkUseOverSecureGateway.Active;
            chkUseOverSecureGateway.Visible = IsSecureGatewayAvailable;
        }

        /// <summary>
        /// Filters the engine's connections, including sub connections. It skips the edited
        /// connection, keeps only linkable VPNs, and then applies the SSH-only and
        /// proxy-tunnel-only filters. When both are set, an entry must pass both. For example, with
        /// IsSSHOnly set, an entry of any other type whose VPN application is SSHTunnel is still
        /// kept.
        /// </summary>
        private Connection[] DoGetAvailableConnections()
        {
            var tmpConnections = new List<Connection>();

            foreach (var c in EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections)
            {
                // Exclude our self
                if (c.ID == CurrentConnectionID)
                {
                    continue;
                }

                if (VPNManager.IsLinkableVPN(c))
                {
                    if (!IsSSHOnly ||
                        c.ConnectionType == ConnectionType.External || c.ConnectionType == ConnectionType.ExternalTool || c.ConnectionType == ConnectionType.SSHShell ||
                        c.ConnectionType == ConnectionType.KubernetesShell || c.VPN.Application == VPNApplication.SSHTunnel)
                    {
                        if (!IsProxyTunnelOnly || c.ConnectionType == ConnectionType.ProxyTunnel)
                        {
                            tmpConnections.Add(c);
                        }
                    }
                }
            }

            return tmpConnections.ToArray();
        }

        /// <summary>
        /// The private-vault counterpart to DoGetAvailableConnections; its SSH-only filter admits
        /// only External, ExternalTool and SSHShell, so Kubernetes shells and SSHTunnel entries are
        /// dropped.
        /// </summary>
        private Connection[] DoGetAvailablePrivateConnections()
        {
            var tmpConnections = new List<Connection>();

            foreach (var c in PrivateConnectionManager.ConnectionWithSubConnections)
            {
                if (c.ID == CurrentConnectionID)
                    continue;

                if (VPNManager.IsLinkableVPN(c))
                {
                    if (!IsSSHOnly ||
                        c.ConnectionType == ConnectionType.External || c.ConnectionType == ConnectionType.ExternalTool || c.ConnectionType == ConnectionType.SSHShell)
                    {
                        if (!IsProxyTunnelOnly || c.ConnectionType == ConnectionType.ProxyTunnel)
                        {
                            tmpConnections.Add(c);
                        }
                    }
                }
            }

            return tmpConnections.ToArray();
        }

        /// <summary>
        /// The same private-vault check decides the source for both the combo and the browse
        /// picker.
        /// </summary>
        private Connection[] GetAvailableConnections()
        {
            if (chkUsePrivateVault.Active)
            {
                return DoGetAvailablePrivateConnections();
            }

            return DoGetAvailableConnections();
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            // The picker lists the same source as the combo. A cancelled pick returns null and
            // leaves the selection unchanged.
            var selectedConnection = UIManager.ShowSelectEntry(GetAvailableConnections());
            if (selectedConnection == null)
            {
                return;
            }

            LinkedSessionID = selectedConnection.ID.ToString();
        }

        private void OnOptionModified(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Switching vaults rebuilds the list from the other source and tries to keep the session
        /// the user had selected. If that session is not in the new list, it falls back to the
        /// saved ExistingSessionID. Not-found messages are suppressed throughout, and finally
        /// re-enables them even if an exception occurs.
        /// </summary>
        private void OnUsePrivateVault(object sender, EventArgs args)
        {
            try
            {
                disableNotFoundMessage = true;
                var sessionId = LinkedSessionID;
                RefreshVPNList();
                LinkedSessionID = sessionId;
                if (!cbCredentialSession.GetActiveIter(out var selectedIter))
                {
                    LinkedSessionID = connection.VPN.ExistingSessionID;
                }
            }
            finally
            {
                disableNotFoundMessage = false;
            }
        }
    }
}

using System;
using System.Linq;
using Client.Helpers;
using Client.Views.Connections.VPNSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections
{
    /// <summary>
    /// The VPN page of an entry's settings: whether a VPN opens before the session, when it closes, and the kind of VPN with its own settings view.
    /// </summary>
    public class ConnectionVPNSettingsView : BaseConnectionSettingsView
    {
        #region Constants
        private const int COLUMN_VALUE = 1;
        #endregion

        #region Fields
        [Builder.Object] private readonly ComboBox cbMode;
        [Builder.Object] private readonly ComboBox cbCloseMode;
        [Builder.Object] private readonly ComboBoxText cbType;
        [Builder.Object] private readonly Box boxType;
        private readonly Connection connection;
        private VPNTypeDescriptor[] types = new VPNTypeDescriptor[0];
        private BaseVPNSettingsView typeView;
        #endregion

        #region Constructors
        public ConnectionVPNSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionVPNSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;
            this.LoadSettings();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The kind of VPN chosen; none for the first row.
        /// </summary>
        private VPNTypeDescriptor SelectedType => this.cbType.Active > 0 ? this.types[this.cbType.Active - 1] : null;
        #endregion

        #region Methods
        public override bool Save()
        {
            if (this.SelectedType != null)
            {
                this.connection.VPN.Application = this.SelectedType.Application;
                this.connection.VPN.ApplicationSubType = this.SelectedType.ApplicationSubType;

                if (!this.typeView.Save())
                {
                    return false;
                }
            }

            if (this.cbMode.GetActiveIter(out TreeIter cbModeIter))
            {
                this.connection.VPN.Mode = (VPNMode)this.cbMode.Model.GetValue(cbModeIter, COLUMN_VALUE);
            }

            if (this.cbCloseMode.GetActiveIter(out TreeIter cbCloseModeIter))
            {
                this.connection.VPN.CloseMode = (VPNCloseMode)this.cbCloseMode.Model.GetValue(cbCloseModeIter, COLUMN_VALUE);
            }
            return true;
        }

        private void LoadSettings()
        {
            this.cbMode.PopulateLocalized<VPNMode>(value => value == this.connection.VPN.Mode);
            this.cbCloseMode.PopulateLocalized<VPNCloseMode>(value => value == this.connection.VPN.CloseMode);

            this.types = VPNService.Descriptors.Where(descriptor => SettingsViewFactories.SettingsView.HasEditor(descriptor)).OrderBy(descriptor => descriptor.Name).ToArray();
            this.cbType.AppendText(UIResources.lblNone);

            foreach (VPNTypeDescriptor descriptor in this.types)
            {
                this.cbType.AppendText(descriptor.Name);
            }

            this.cbType.Active = Array.FindIndex(this.types, descriptor => descriptor.Application == this.connection.VPN.Application
                && (descriptor.ApplicationSubType ?? string.Empty) == (this.connection.VPN.ApplicationSubType ?? string.Empty)) + 1;
        }

        /// <summary>
        /// Shows the settings view of the kind of VPN chosen, loaded with the entry's VPN settings.
        /// </summary>
        private void OnTypeChanged(object sender, EventArgs args)
        {
            if (this.typeView != null)
            {
                this.boxType.Remove(this.typeView);
                this.typeView.Destroy();
                this.typeView = null;
            }

            VPNTypeDescriptor descriptor = this.SelectedType;

            if (descriptor == null)
            {
                return;
            }

            this.typeView = (BaseVPNSettingsView)SettingsViewFactories.SettingsView.Create(descriptor, this.connection);

            if (this.typeView is ExistingSessionVPNSettingsView existingSession)
            {
                existingSession.IsSSHOnly = descriptor is ExistingSSHVPNTypeDescriptor;
                existingSession.IsProxyTunnelOnly = descriptor is ExistingProxyTunnelVPNTypeDescriptor;
            }

            this.typeView.CurrentConnectionID = this.connection.ID;
            this.typeView.IsPrivate = this.connection.IsPrivate;
            this.typeView.LoadInControls(this.connection);
            this.typeView.RefreshVPNList();
            this.typeView.SetControlStates();
            this.boxType.PackStart(this.typeView, true, true, 0);
            this.typeView.Show();
        }
        #endregion
    }
}

/*
 * Provides a GTK editor panel for the Wayk Bastion VPN option. LoadInControls lists each WaykDen
 * connection from ConnectionManager.Connections as a WaykBastionConnection row and selects the one
 * whose ID matches connection.VPN.WaykBastionID. OnBrowse picks from the same connections and
 * selects the result through the WaykBastionId setter. Save writes back the selected ID, or
 * Guid.Empty as text when no row is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Linux;
using Client.Helpers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForTypeDescriptor(typeof(WaykBastionVPNTypeDescriptor))]
    public class WaykBastionVPNSettingsView : BaseVPNSettingsView
    {
        #region Constants

        private const int COMBO_BOX_NAME = 0;
        private const int COMBO_BOX_VALUE = 1;

        #endregion

        [Builder.Object]
        private readonly ComboBox cbWaykBastion;
        [Builder.Object]
        private readonly ListStore storeWaykBastion;
        private readonly Connection connection;

        public WaykBastionVPNSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private WaykBastionVPNSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            this.Translate();
            this.connection = connection;
        }

        public override VPNApplication Application => VPNApplication.WaykBastion;

        /// <summary>
        /// The getter falls back to Guid.Empty as text when no row is active or the row holds no
        /// wrapper.
        /// </summary>
        private string WaykBastionId
        {
            get
            {
                if (cbWaykBastion.GetActiveIter(out var selectedIter) && storeWaykBastion.GetValue(selectedIter, COMBO_BOX_VALUE) is WaykBastionConnection waykBastionConnection)
                {
                    return waykBastionConnection.ID.ToString();
                }
                else
                {
                    return Guid.Empty.ToString();
                }
            }
            set
            {
                // Row 0 is selected first, so a value with no match leaves the first row selected.
                // The match uses an exact, case-sensitive string comparison against
                // Guid.ToString() output.
                cbWaykBastion.Active = 0;
                storeWaykBastion.Foreach((model, path, iter) =>
                {
                    if ((model.GetValue(iter, COMBO_BOX_VALUE) as WaykBastionConnection)?.ID.ToString() != value)
                    {
                        return false;
                    }

                    cbWaykBastion.SetActiveIter(iter);
                    return true;
                });
            }
        }

        public override bool Save()
        {
            // Save always reports success; an empty selection stores Guid.Empty as text rather
            // than failing.
            connection.VPN.WaykBastionID = WaykBastionId;
            return true;
        }

        public override void LoadInControls(Connection connection)
        {
            storeWaykBastion.Clear();
            var availableConnections = GetAvailableWaykDenConnections();

            foreach (var availableConnection in availableConnections)
            {
                var iter = storeWaykBastion.AppendValues(availableConnection.ToString(), availableConnection);

                // Stored IDs are compared as exact strings; if several rows match, the last one
                // stays selected.
                if (availableConnection.ID.ToString() == this.connection.VPN.WaykBastionID)
                {
                    cbWaykBastion.SetActiveIter(iter);
                }
            }
        }

        /// <summary>
        /// Fresh wrappers are built on each call, so rows are later matched by ID and never by
        /// object identity.
        /// </summary>
        private List<WaykBastionConnection> GetAvailableWaykDenConnections()
        {
            var tmpConnections = new List<WaykBastionConnection>();

            foreach (var c in ConnectionManager.Connections.Where(c => c.ConnectionType == ConnectionType.WaykDen))
            {
                tmpConnections.Add(new WaykBastionConnection()
                {
                    Connection = c,
                    ID = c.ID,
                    Name = c.Name
                });
            }

            return tmpConnections;
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            // The picker receives the underlying Connection objects; the chosen one's ID is then
            // matched against the wrapper rows.
            var selectedConnection = UIManager.ShowSelectEntry(GetAvailableWaykDenConnections().Select(x => x.Connection).ToArray());
            if (selectedConnection == null)
            {
                return;
            }

            WaykBastionId = selectedConnection.ID.ToString();
        }

        /// <summary>
        /// A row wrapper whose ToString supplies column 0's display text, using the connection's
        /// own text when one is set and Name otherwise.
        /// </summary>
        private class WaykBastionConnection
        {
            public Connection Connection { get; set; }
            public Guid ID { get; set; }
            public string Name { get; set; }

            public override string ToString()
            {
                return Connection?.ToString() ?? Name;
            }
        }
    }
}

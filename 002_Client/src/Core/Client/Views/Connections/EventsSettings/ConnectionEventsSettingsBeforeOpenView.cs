/*
 * Edits the port-knock sequence sent before a connection opens, kept in the BeforeConnection
 * port-knock fields of the connection's events. The knock list lives in a PortKnocksView added to
 * boxPortKnocks. The interval, verbose level and protocol live in two spin buttons and a combo.
 * The constructor loads every control from the connection, and Save writes them all back.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.EventsSettings
{
    public class ConnectionEventsSettingsBeforeOpenView : Grid, ISettingPage
    {
        /// <summary>
        /// A separate instance from the after-close page, so each page edits its own knock list.
        /// </summary>
        private readonly PortKnocksView portKnocksView = new PortKnocksView();
        [Builder.Object] private readonly ComboBox cbProtocol;
        [Builder.Object] private readonly SpinButton sbInterval;
        [Builder.Object] private readonly SpinButton sbVerboseLevel;
        [Builder.Object] private readonly Box boxPortKnocks;
        private readonly Connection connection;

        public ConnectionEventsSettingsBeforeOpenView(Connection connection) : this(connection, BuilderHelper.CreateBuilder(nameof(ConnectionEventsSettingsBeforeOpenView)))
        {
        }

        private ConnectionEventsSettingsBeforeOpenView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            boxPortKnocks.Add(portKnocksView);

            LoadSettings();
        }

        public bool Save()
        {
            // Nothing is validated, so this page's Save always returns true.
            connection.Events.BeforeConnectionPortKnocks = portKnocksView.PortKnocks.ToArray();
            connection.Events.BeforeConnectionPortKnockInterval = sbInterval.ValueAsInt;
            connection.Events.BeforeConnectionPortKnockVerboseLevel = sbVerboseLevel.ValueAsInt;
            connection.Events.BeforeConnectionPortKnockProtocol = GetProtocol();

            return true;
        }

        private void LoadSettings()
        {
            portKnocksView.LoadSettings(connection.Events.BeforeConnectionPortKnocks);
            sbInterval.Value = connection.Events.BeforeConnectionPortKnockInterval;
            sbVerboseLevel.Value = connection.Events.BeforeConnectionPortKnockVerboseLevel;

            // Runs last and activates the combo row equal to the stored before-connect protocol.
            FillProtocol();
        }

        private void FillProtocol()
        {
            cbProtocol.PopulateLocalized<Daldevel.RemoteDesktopManager.InternetProtocol>(protocol => protocol == connection.Events.BeforeConnectionPortKnockProtocol);
        }

        private Daldevel.RemoteDesktopManager.InternetProtocol GetProtocol()
        {
            // Falls back to Tcp when no row is active. Otherwise column 1 holds the enum value.
            if (!cbProtocol.GetActiveIter(out var iter))
            {
                return Daldevel.RemoteDesktopManager.InternetProtocol.Tcp;
            }
            return (Daldevel.RemoteDesktopManager.InternetProtocol)cbProtocol.Model.GetValue(iter, 1);
        }
    }
}

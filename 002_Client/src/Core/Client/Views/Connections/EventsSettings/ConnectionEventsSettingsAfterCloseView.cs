/*
 * Edits the port-knock sequence run after a connection closes, kept in the AfterDisconnection
 * port-knock fields of the connection's events. A PortKnocksView placed in boxPortKnocks holds the
 * knock list. Two spin buttons and a protocol combo hold the interval, the verbose level and the
 * protocol. LoadSettings fills every control during construction, and Save copies them all back.
 */
using Client.Helpers;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Gtk;

namespace Client.Views.Connections.EventsSettings
{
    public class ConnectionEventsSettingsAfterCloseView : Grid, ISettingPage
    {
        /// <summary>
        /// Created together with the page and placed into boxPortKnocks by the constructor. It
        /// holds the knock list edited on this page.
        /// </summary>
        private readonly PortKnocksView portKnocksView = new PortKnocksView();
        [Builder.Object] private readonly ComboBox cbProtocol;
        [Builder.Object] private readonly SpinButton sbInterval;
        [Builder.Object] private readonly SpinButton sbVerboseLevel;
        [Builder.Object] private readonly Box boxPortKnocks;
        private readonly Connection connection;

        public ConnectionEventsSettingsAfterCloseView(Connection connection) : this(connection, BuilderHelper.CreateBuilder(nameof(ConnectionEventsSettingsAfterCloseView)))
        {
        }

        private ConnectionEventsSettingsAfterCloseView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            boxPortKnocks.Add(portKnocksView);

            LoadSettings();
        }

        public bool Save()
        {
            // Every control is copied back without validation, so this page's Save always reports
            // success.
            connection.Events.AfterDisconnectionPortKnocks = portKnocksView.PortKnocks.ToArray();
            connection.Events.AfterDisconnectionPortKnockInterval = sbInterval.ValueAsInt;
            connection.Events.AfterDisconnectionPortKnockVerboseLevel = sbVerboseLevel.ValueAsInt;
            connection.Events.AfterDisconnectionPortKnockProtocol = GetProtocol();

            return true;
        }

        private void LoadSettings()
        {
            portKnocksView.LoadSettings(connection.Events.AfterDisconnectionPortKnocks);
            sbInterval.Value = connection.Events.AfterDisconnectionPortKnockInterval;
            sbVerboseLevel.Value = connection.Events.AfterDisconnectionPortKnockVerboseLevel;

            FillProtocol();
        }

        private void FillProtocol()
        {
            // Activates the combo row equal to the stored after-disconnect protocol.
            cbProtocol.PopulateLocalized<Daldevel.RemoteDesktopManager.InternetProtocol>(protocol => protocol == connection.Events.AfterDisconnectionPortKnockProtocol);
        }

        private Daldevel.RemoteDesktopManager.InternetProtocol GetProtocol()
        {
            // With no active row, Tcp is used. Otherwise column 1 of the combo model supplies the
            // enum value.
            if (!cbProtocol.GetActiveIter(out var iter))
            {
                return Daldevel.RemoteDesktopManager.InternetProtocol.Tcp;
            }
            return (Daldevel.RemoteDesktopManager.InternetProtocol)cbProtocol.Model.GetValue(iter, 1);
        }
    }
}

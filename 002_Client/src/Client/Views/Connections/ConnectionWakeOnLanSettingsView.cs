/*
 * Edits a connection's Wake-on-LAN broadcast address and port. The port is held in a field while
 * the view is open, and both values are written to the connection only in Save. The port button's
 * label shows the number for a custom port and other text for port 7. The port can be changed
 * through a generator or a port selection window. The address can be filled from the broadcast
 * address of a chosen network adapter.
 */
using System;
using Client.Helpers;
using Client.Windows;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using GLib;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections
{
    public class ConnectionWakeOnLanSettingsView : BaseConnectionSettingsView
    {
        /// <summary>
        /// Port treated as the default. When the port equals it, the button label shows text
        /// instead of a number.
        /// </summary>
        private const int DEFAULT_PORT = 7;

        [UI] readonly Entry txtLanBroadcastIp = null;

        [UI] readonly Button butPort = null;

        private readonly Connection connection;

        /// <summary>
        /// Working copy of the port, loaded from the connection and written back by Save.
        /// </summary>
        private int port;

        public ConnectionWakeOnLanSettingsView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionWakeOnLanSettingsView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.connection = connection;
            LoadSettings();
        }

        public override bool Save()
        {
            this.connection.WakeOnLANBroadcastIPAddress = txtLanBroadcastIp.Text;   
            this.connection.WakeOnLANPort = port;
            return true;
        }

        private void LoadSettings()
        {
            txtLanBroadcastIp.Text = this.connection.WakeOnLANBroadcastIPAddress;
            this.port =  this.connection.WakeOnLANPort;
            // For the default port the label is left as the builder set it.
            if (port != DEFAULT_PORT)
            {
                butPort.Label = port.ToString();
            }
            
        }

        private void OnPortGenerator(object sender, System.EventArgs args)
        {
            // The current port is passed in the array. A result of -1 leaves the port unchanged.
            var newPort = UIService.GeneratePort(new [] { this.port });

            port = newPort == -1 ? port : newPort;
            // Port 7 gets the button's translated text, looked up by its widget name. Any other
            // port shows its number, e.g. 9 shows "9".
            butPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : port.ToString();
        }

        private void OnSelectAdapter(object sender, System.EventArgs args)
        {
            var frm = new SelectNetworkAdapterWindow();
            if (frm.Run() == (int)ResponseType.Ok)
            {
                // If the adapter yields no broadcast address (null), the existing text stays.
                txtLanBroadcastIp.Text = Daldevel.RemoteDesktopManager.Kernel.NetworkService.GetBroadcastAddress(frm.AdapterName) ?? txtLanBroadcastIp.Text;
            }

            frm.Destroy();
        }

        private void OnSelectPort(object sender, System.EventArgs args)
        {
            var frm = new PortSelectionWindow(DEFAULT_PORT, port);
            var result = frm.Run();

            // Apply takes the port chosen in the window, and Accept resets to the window's default
            // port. Any other response leaves the port and label unchanged.
            if (result == (int)ResponseType.Apply)
            {
                port = frm.Port;
                butPort.Label = port == DEFAULT_PORT ? UIResources.lblDefault : frm.Port.ToString();
            }
            else if (result == (int)ResponseType.Accept)
            {
                port = frm.DefaultPort;
                butPort.Label = UIResources.lblDefault;
            }

            frm.Destroy();
        }
    }
}

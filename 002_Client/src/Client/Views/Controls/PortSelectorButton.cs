/*
 * Button showing a port number, or the localized default label when the port equals the default.
 * It has a dialog handler for choosing a port and a generator handler that proposes one.
 */
using System;
using Client.Helpers;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Views.Controls {
    public class PortSelectorButton : Gtk.Box {
        #region Variables
        [Gtk.Builder.Object] private readonly Gtk.Button butPort = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblName = null;

        private int port;
        private int defaultPort;
        #endregion

        #region Constructors
        public PortSelectorButton(int defaultPort) : this(defaultPort, BuilderHelper.CreateBuilder(@"Views/Controls/PortSelectorButton.cs")) { }
        private PortSelectorButton(int defaultPort, Gtk.Builder builder) : base(builder.GetRawOwnedObject("MainView")) {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.defaultPort = defaultPort;
            Port = defaultPort;
        }
        #endregion

        #region System.Int32
        public int Port {
            get => port;
            set {
                port = value;
                // The label compares against defaultPort when Port is assigned: with a default of
                // 22, Port 22 shows the default label and Port 2222 shows "2222".
                butPort.Label = port == defaultPort ? UIResources.butDefault : value.ToString();
            }
        }
        #endregion

        #region System.Int32
        public int DefaultPort {
            get => defaultPort;
            set {
                // Does not refresh the label, which reflects the new default only after Port is
                // next assigned.
                defaultPort = value;
            }
        }
        #endregion

        private void OnButPort(object sender, EventArgs args) {
            PortSelectionWindow portSelectionWindow = new PortSelectionWindow(defaultPort, Port);
            try {
                // Cancel keeps the current port, Apply takes the dialog's chosen port, and any
                // other response takes the dialog's default port. The finally block destroys the
                // dialog in every case.
                Gtk.ResponseType response = (Gtk.ResponseType)portSelectionWindow.Run();

                if (response == Gtk.ResponseType.Cancel) {
                    return;
                }

                Port = response == Gtk.ResponseType.Apply ? portSelectionWindow.Port : portSelectionWindow.DefaultPort;
            } finally {
                portSelectionWindow.Destroy();
            }
        }

        private void OnButPortGenerator(object sender, EventArgs args) {
            int generatedPort = UIManager.GeneratePort(Port);
            // A result of -1 from the generator means no port was produced, so the current port is
            // kept.
            Port = generatedPort == -1 ? Port : generatedPort;
        }
    }
}

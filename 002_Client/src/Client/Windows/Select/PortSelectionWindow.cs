using Client.Helpers;
using Gtk;
using System;

namespace Client.Windows.Select
{
    /// <summary>
    /// Asks for the port of an entry: Apply answers with the port entered, Accept with the default port.
    /// </summary>
    public class PortSelectionWindow : BaseModalDialog
    {
        #region Constants

        private const int MIN_PORT = 1;
        private const int MAX_PORT = 65535;

        #endregion

        #region Variables

        [Builder.Object] private readonly SpinButton spnPort;

        #endregion

        #region Constructor

        public PortSelectionWindow(int defaultPort, int port) : this(defaultPort, port, BuilderHelper.CreateBuilder())
        {
        }

        private PortSelectionWindow(int defaultPort, int port, Builder builder) : base(builder.GetRawOwnedObject("PortSelectionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.DefaultPort = defaultPort;
            this.spnPort.SetRange(MIN_PORT, MAX_PORT);
            this.spnPort.SetIncrements(1, 100);
            this.spnPort.Value = port > 0 ? port : defaultPort;
        }

        #endregion

        #region Properties

        public int DefaultPort { get; }

        public int Port => this.spnPort.ValueAsInt;

        #endregion

        #region UI Events

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
        }

        private void OnDefault(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Accept);
        }

        private void OnOk(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Apply);
        }

        #endregion
    }
}

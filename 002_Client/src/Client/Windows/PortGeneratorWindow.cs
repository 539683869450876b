using Client.Helpers;
using Gtk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Client.Windows
{
    /// <summary>
    /// Picks a free port at random in a range, leaving out the ports given and those that the machine listens on.
    /// </summary>
    public class PortGeneratorWindow : BaseModalDialog
    {
        #region Constants

        private const int MIN_PORT = 1;
        private const int MAX_PORT = 65535;
        private const int DEFAULT_MIN_PORT = 1024;

        #endregion

        #region Variables

        [Builder.Object] private readonly Button btnOk;
        [Builder.Object] private readonly SpinButton spnMaximum;
        [Builder.Object] private readonly SpinButton spnMinimum;
        [Builder.Object] private readonly SpinButton spnPort;

        private readonly HashSet<int> excludedPorts;
        private readonly Random random = new Random();

        #endregion

        #region Constructor

        public PortGeneratorWindow(int[] excludedPorts) : this(excludedPorts, BuilderHelper.CreateBuilder())
        {
        }

        private PortGeneratorWindow(int[] excludedPorts, Builder builder) : base(builder.GetRawOwnedObject("PortGeneratorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.excludedPorts = new HashSet<int>(excludedPorts ?? Array.Empty<int>());

            foreach (SpinButton spinButton in new[] { this.spnMinimum, this.spnMaximum, this.spnPort })
            {
                spinButton.SetRange(MIN_PORT, MAX_PORT);
                spinButton.SetIncrements(1, 100);
            }

            this.spnMinimum.Value = DEFAULT_MIN_PORT;
            this.spnMaximum.Value = MAX_PORT;
            this.GeneratePort();
        }

        #endregion

        #region Properties

        public int SelectedPort { get; private set; } = -1;

        #endregion

        #region Methods

        private void GeneratePort()
        {
            int minimum = Math.Min(this.spnMinimum.ValueAsInt, this.spnMaximum.ValueAsInt);
            int maximum = Math.Max(this.spnMinimum.ValueAsInt, this.spnMaximum.ValueAsInt);
            HashSet<int> usedPorts = GetUsedPorts();
            List<int> candidates = Enumerable.Range(minimum, maximum - minimum + 1)
                .Where(p => !this.excludedPorts.Contains(p) && !usedPorts.Contains(p))
                .ToList();

            this.btnOk.Sensitive = candidates.Count > 0;

            if (candidates.Count > 0)
            {
                this.spnPort.Value = candidates[this.random.Next(candidates.Count)];
            }
        }

        private static HashSet<int> GetUsedPorts()
        {
            var ports = new HashSet<int>();

            try
            {
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();

                foreach (var endPoint in properties.GetActiveTcpListeners().Concat(properties.GetActiveUdpListeners()))
                {
                    ports.Add(endPoint.Port);
                }

                foreach (TcpConnectionInformation connection in properties.GetActiveTcpConnections())
                {
                    ports.Add(connection.LocalEndPoint.Port);
                }
            }
            catch (NetworkInformationException)
            {
            }

            return ports;
        }

        #endregion

        #region UI Events

        private void OnBtnGenerateClicked(object sender, EventArgs args)
        {
            this.GeneratePort();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.SelectedPort = -1;
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            int port = this.spnPort.ValueAsInt;

            if (this.excludedPorts.Contains(port))
            {
                this.GeneratePort();
                return;
            }

            this.SelectedPort = port;
            this.Respond(ResponseType.Accept);
            this.Hide();
        }

        #endregion
    }
}

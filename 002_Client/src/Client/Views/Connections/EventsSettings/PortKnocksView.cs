using System;
using System.Collections.Generic;
using Client.Helpers;
using Gtk;

namespace Client.Views.Connections.EventsSettings
{
    /// <summary>
    /// The list of ports knocked at, in order, before a connection opens or after it closes.
    /// </summary>
    public class PortKnocksView : Box
    {
        #region Constants
        private const int COLUMN_PORT = 0;
        #endregion

        #region Fields
        [Builder.Object] private readonly ListStore storePorts;
        [Builder.Object] private readonly TreeView tvPorts;
        [Builder.Object] private readonly SpinButton sbPort;
        #endregion

        #region Constructors
        public PortKnocksView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private PortKnocksView(Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        #endregion

        #region Properties
        public List<int> PortKnocks
        {
            get
            {
                var ports = new List<int>();

                if (this.storePorts.GetIterFirst(out TreeIter iter))
                {
                    do
                    {
                        ports.Add((int)this.storePorts.GetValue(iter, COLUMN_PORT));
                    }
                    while (this.storePorts.IterNext(ref iter));
                }

                return ports;
            }
        }
        #endregion

        #region Methods
        public void LoadSettings(int[] portKnocks)
        {
            this.storePorts.Clear();

            foreach (int port in portKnocks ?? new int[0])
            {
                this.storePorts.AppendValues(port);
            }
        }

        private void OnButAddClicked(object sender, EventArgs args)
        {
            this.storePorts.AppendValues(this.sbPort.ValueAsInt);
        }

        private void OnButRemoveClicked(object sender, EventArgs args)
        {
            if (this.tvPorts.Selection.GetSelected(out TreeIter iter))
            {
                this.storePorts.Remove(ref iter);
            }
        }
        #endregion
    }
}

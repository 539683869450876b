/*
 * Shows one row per Duo device, each with a "use this device" button. A click stores that row's
 * device in SelectedDevice and responds Ok. Rows are DuoDeviceEntry boxes that report their device
 * through an OnUseDevice callback set by the dialog.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Gtk;
using System.Collections.Generic;
using System;
using Data.Settings;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows.TwoFactorAuthentication
{
    public class DuoChooseDeviceWindow : BaseModalDialog
    {

        #region Components

        [Builder.Object] private readonly Box boxDevices;

        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="duoDevices">The duo devices.</param>
        public DuoChooseDeviceWindow(List<DuoDevice> duoDevices) : this(duoDevices, BuilderHelper.CreateBuilder())
        {
        }
        /// <summary>
        /// Private constructor
        /// </summary>
        /// <param name="duoDevices"></param>
        /// <param name="builder"></param>
        private DuoChooseDeviceWindow(List<DuoDevice> duoDevices, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            // Assigns boxDevices, which the loop below fills.
            builder.Autoconnect(this);
            this.Translate();
            this.Devices = duoDevices;

            // An empty list gives a dialog with no rows and nothing to choose.
            foreach (DuoDevice device in this.Devices)
            {
                DuoDeviceEntry boxDevice = new DuoDeviceEntry(device);
                // Each row calls back with its own device, so the handler needs no lookup.
                boxDevice.OnUseDevice += GetSelectedDuoDevice;
                boxDevices.Add(boxDevice);

            }
        }

        /// <summary>
        /// Getter/setter the selected device
        /// </summary>
        public DuoDevice SelectedDevice { get; set; }

        /// <summary>
        /// Getter/setter the devices
        /// </summary>
        private List<DuoDevice> Devices { get; set; }

        /// <summary>
        /// Gets the selected duo device.
        /// </summary>
        /// <param name="device">The device.</param>
        private void GetSelectedDuoDevice(DuoDevice device)
        {
            // Read by the caller after the Ok response.
            SelectedDevice = device;
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        #region Class

        /// <summary>
        /// One horizontal row: a label with the device name on the left and a right-aligned button.
        /// </summary>
        private class DuoDeviceEntry : Box
        {
            private readonly Button button;

            internal DuoDeviceEntry(DuoDevice duoDevice) : base(Orientation.Horizontal, 5)
            {
                // Each child widget is made Visible one by one, since the row is built in code
                // rather than by the builder.
                this.Visible = true;
                this.BorderWidth = 10;
                this.Add(new Label("Device " + duoDevice.DisplayName)
                {
                    Visible = true,
                    Halign = Align.Start
                });

                button = new Button()
                {
                    Visible = true,
                    Hexpand = true,
                    Halign = Align.End,

                };
                Box buttonBox = new Box(Orientation.Horizontal, 5);
                buttonBox.Add(new Image((Gdk.Pixbuf)ImageResources.RibbonDuoSelectDeviceSmall));
                buttonBox.Add(new Label(UIResources.butUseThisDevice));

                button.Add(buttonBox);

                DuoDevice = duoDevice;

                // Reads the property at click time; with no subscriber the click does nothing.
                button.Clicked += (sender, args) => OnUseDevice?.Invoke(DuoDevice);
            }

            /// <summary>
            /// Getter/setter the selected duo device
            /// </summary>
            private DuoDevice DuoDevice { get; set; }

            /// <summary>
            /// Set by the dialog to GetSelectedDuoDevice right after the row is created.
            /// </summary>
            public Action<DuoDevice> OnUseDevice { get; set; }
        }

        #endregion
    }
}

using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Windows
{
    /// <summary>
    /// Shows the state of the licence and takes the serial that the user enters; the serial is handed to the registration check, which alone decides.
    /// </summary>
    public class RegistrationOptionWindow : BaseModalDialog
    {
        #region Variables

        [Builder.Object] private readonly Label lblStatus;
        [Builder.Object] private readonly Entry txtSerial;

        #endregion

        #region Constructor

        public RegistrationOptionWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private RegistrationOptionWindow(Builder builder) : base(builder.GetRawOwnedObject("RegistrationOptionWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.txtSerial.Text = RegistrationManager.Serial ?? string.Empty;
            this.ShowStatus(RegistrationManager.CheckRegistration(false));
        }

        #endregion

        #region Properties

        public bool HasChanged { get; private set; }

        #endregion

        #region Methods

        private void ShowStatus(RegistrationError error)
        {
            switch (error)
            {
                case RegistrationError.None:
                    this.lblStatus.Text = MsgResources.TheApplicationIsRegistered;
                    break;
                case RegistrationError.NoSerial:
                    this.lblStatus.Text = MsgResources.NoSerialHasBeenEnteredTheApplicationIsNotRegistered;
                    break;
                default:
                    this.lblStatus.Text = MsgResources.TheSerialIsNotValidTheApplicationIsNotRegistered;
                    break;
            }
        }

        #endregion

        #region UI Events

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            this.Hide();
        }

        private void OnOk(object sender, EventArgs args)
        {
            string serial = this.txtSerial.Text.Trim();

            if (serial != (RegistrationManager.Serial ?? string.Empty))
            {
                RegistrationManager.Serial = serial;
                this.HasChanged = true;

                RegistrationError error = RegistrationManager.CheckRegistration(true);
                this.ShowStatus(error);

                if (error != RegistrationError.None)
                {
                    return;
                }
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        #endregion
    }
}

/*
 * Modal dialog that opens a TrueKey vault and also serves as the prompt window for the library's
 * two-factor steps. OpenVault runs Vault.Open inside an InvokingTask with a TrueKeyUI bound to
 * this window, so each library callback reuses the same window. SetButtonsStates, SetDevices and
 * ChangeLabelText prepare the window, and each button stores a string in Answer and emits a
 * response. The device id and token the library keeps are stored in the application options by the
 * nested storage class. If opening fails, Vault is left null and an error is shown.
 */
using Client.Helpers;
using GLib;
using Gtk;
using Daldevel.RemoteDesktopManager.Business;
using System;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.Common;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.TrueKey
{
    public class TrueKeyUIWindow : BaseModalDialog
    {
        [Builder.Object]
        readonly Label lblText;

        [Builder.Object]
        readonly Button butOk;

        [Builder.Object]
        readonly Button butEmail;

        [Builder.Object]
        readonly Button butResend;

        [Builder.Object]
        readonly Button butPushToDevice;

        [Builder.Object]
        readonly ComboBox cbDevices;

        [Builder.Object]
        readonly ListStore storeDevices;

        private readonly CredentialsConnection connection;

        public TrueKeyUIWindow(CredentialsConnection credentialsConnection) : this(credentialsConnection, BuilderHelper.CreateBuilder())
        {

        }

        /// <summary>
        /// Set by the button handlers to one of the TrueKeyUI strings, then read and reset to null
        /// by TrueKeyUI.
        /// </summary>
        public string Answer { get; set; } = "cancel";

        private TrueKeyUIWindow(CredentialsConnection credentialsConnection, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = credentialsConnection;
        }

        /// <summary>
        /// Result of OpenVault; null after a failed open.
        /// </summary>
        public PasswordManagerAccess.TrueKey.Vault Vault { get; set; }

        /// <summary>
        /// One-based position of the selected device. It is 0 when no device is selected, because
        /// Active is then -1. TrueKeyUI subtracts the one again.
        /// </summary>
        public int Device
        {
            get
            {
                return cbDevices.Active + 1;
            }
        }

        /// <summary>
        /// Hide and Destroy go through ThreadManager.Invoke. TrueKeyUI calls Close from inside its
        /// callbacks whenever the answer maps to Cancel.
        /// </summary>
        public void Close()
        {
            ThreadManager.Invoke(new System.Action(delegate ()
            {
                Hide();
                Destroy();
            }), false, false);
        }

        public void OpenVault()
        {
            var invokingTask = new Core.InvokingTask();
            var trueKeyUi = new TrueKeyUI(invokingTask);
            
            invokingTask.RunAndWait(delegate ()
           {
               try
               {
                   // Form is assigned before Vault.Open, because the library may call the
                   // TrueKeyUI callbacks during the open and every callback uses Form.
                   trueKeyUi.Form = this;
                   this.Vault = PasswordManagerAccess.TrueKey.Vault.Open(connection.TrueKeyEmail, connection.TrueKeyPassword, trueKeyUi, new TrueKeySecureStorage());
               }
               catch (Exception ex)
               {
                   // On any exception the vault is cleared. Hiding the window, logging the error
                   // and showing it to the user are then handed to invokingTask.InvokeAndWait.
                   this.Vault = null;
                   invokingTask.InvokeAndWait(delegate 
                   {
                       Hide();
                       LogManager.LogSilentError(ex, true);
                       UIManager.ShowErrorMessage(MsgResources.AnErrorOccured + "\n\n" + ex.Message);
                   });
               }
           });
        }

        public void SetButtonsStates(PasswordManagerAccess.TrueKey.Ui.Answer[] answers)
        {
            // Everything is disabled first so that only the answers in the list end up enabled; an
            // empty list leaves every control disabled.
            butOk.Sensitive = false;
            butEmail.Sensitive = false;
            butResend.Sensitive = false;
            butPushToDevice.Sensitive = false;
            cbDevices.Sensitive = false;

            foreach (PasswordManagerAccess.TrueKey.Ui.Answer answer in answers)
            {
                switch (answer)
                {
                    // OK stands for Cancel here. Pressing it sets Answer to "check", which none of
                    // the TrueKeyUI callbacks match, so it ends in Cancel.
                    case PasswordManagerAccess.TrueKey.Ui.Answer.Cancel:
                        {
                            butOk.Sensitive = true;
                            break;
                        }
                    case PasswordManagerAccess.TrueKey.Ui.Answer.Email:
                        {
                            butEmail.Sensitive = true;
                            break;
                        }
                    case PasswordManagerAccess.TrueKey.Ui.Answer.Resend:
                        {
                            butResend.Sensitive = true;
                            break;
                        }
                    // Only Device0 is checked, and it enables both the push button and the device
                    // combo.
                    case PasswordManagerAccess.TrueKey.Ui.Answer.Device0:
                        {
                            butPushToDevice.Sensitive = true;
                            cbDevices.Sensitive = true;
                            break;
                        }
                }
            }
        }

        public void SetDevices(string[] devices)
        {
            storeDevices.Clear();
            // The selection is cleared before refilling. The first device is selected only when
            // the list is not empty, so Device returns 1 or 0.
            cbDevices.Active = -1;

            foreach (string str in devices)
            {
                storeDevices.AppendValues(str);
            }

            if (devices.Length < 1)
                return;

            cbDevices.Active = 0;
        }

        public void ChangeLabelText(string text)
        {
            lblText.Text = text;
        }

        private void OnOk(object sender, EventArgs args)
        {
            Answer = TrueKeyUI.CHECK;
            Respond(ResponseType.Ok);
        }

        private void OnCancel(object sender, EventArgs args)
        {
            Answer = TrueKeyUI.CANCEL;
            Respond(ResponseType.Cancel);
        }

        private void OnEmail(object sender, EventArgs args)
        {
            Answer = TrueKeyUI.EMAIL;
            // Any response ends the dialog's modal run, ResponseType.None included; TrueKeyUI
            // tells the buttons apart by Answer alone.
            Respond(ResponseType.None);
        }

        private void OnPushToDevice(object sender, EventArgs args)
        {
            Answer = TrueKeyUI.DEVICE;
            Respond(ResponseType.None);
        }

        private void OnResend(object sender, EventArgs args)
        {
            Answer = TrueKeyUI.RESEND;
            Respond(ResponseType.None);
        }

        /// <summary>
        /// Keeps the TrueKey device "id" and "token" in the application options; any other name
        /// loads as an empty string.
        /// </summary>
        private class TrueKeySecureStorage : ISecureStorage
        {
            public string LoadString(string name)
            {
                var value = string.Empty;

                switch (name)
                {
                    case "id":
                        value = OptionManager.Options.TrueKeyDeviceID;
                        break;

                    case "token":
                        value = OptionManager.Options.TrueKeyDeviceToken;
                        break;
                }

                return value;
            }

            public void StoreString(string name, string value)
            {
                switch (name)
                {
                    case "id":
                        OptionManager.Options.TrueKeyDeviceID = value;
                        break;

                    case "token":
                        OptionManager.Options.TrueKeyDeviceToken = value;
                        break;
                }

                // The options are saved on every store, including for names other than "id" and
                // "token", which change nothing.
                OptionManager.SaveOptions(false);
            }
        }
    }
}

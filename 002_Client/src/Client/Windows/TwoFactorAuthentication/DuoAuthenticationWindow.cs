/*
 * Runs a Duo second-factor check for one chosen device as a GTK modal dialog. Push, phone call or
 * SMS run on a BackgroundWorker, while a typed passcode is checked on the UI thread. The
 * constructor wires the worker and enables only the buttons that match the device's capabilities.
 * Each button handler records the capability and starts the worker. In OnlyServerMfaProvider mode
 * the work goes through the GetDuoAuthenticationChoice callback, which fills RDMSLoginInfo;
 * otherwise DuoManager is called directly and the transaction status is polled. RunWorkerCompleted
 * reads that shared state on completion and responds Ok on success, or shows a message.
 */
using Client.Helpers;
using Client.Windows.Rdm;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.Logic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Proxies.Rpc.Models;
using Daldevel.Resources;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ThreadingTask = System.Threading.Tasks.Task;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.TwoFactorAuthentication
{
    /// <summary>
    /// Represents the <see cref="DuoAuthenticationWindow"/> class.
    /// Implements the <see cref="BaseModalDialog" />
    /// </summary>
    /// <seealso cref="BaseModalDialog" />
    public class DuoAuthenticationWindow : BaseModalDialog
    {
        /// <summary>
        /// Can be null; the constructor then only sets the "no selected device" label, and
        /// RunWorkerCompleted returns before responding.
        /// </summary>
        private readonly DuoDevice selectedDevice;

        #region Glade Components

        /// <summary>
        /// These Glade fields are filled by builder.Autoconnect(this) in the private constructor,
        /// so they are null before that call.
        /// </summary>
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Label lblPasscode;
        [Builder.Object] private readonly Entry txtPasscode;
        [Builder.Object] private readonly Label lblDevice;
        [Builder.Object] private readonly Label lblDuoPush;
        [Builder.Object] private readonly Button butDuoPush;
        [Builder.Object] private readonly Label lblSendSMS;
        [Builder.Object] private readonly Button butSendSMS;
        [Builder.Object] private readonly Label lblPhone;
        [Builder.Object] private readonly Button butPhone;

        #endregion

        /// <summary>
        /// Picks the path in DoWork, RunWorkerCompleted and OnValidate: the
        /// GetDuoAuthenticationChoice callback for OnlyServerMfaProvider, direct DuoManager calls
        /// otherwise.
        /// </summary>
        private readonly TwoFactorUsageMode twoFactorUsageMode;
        /// <summary>
        /// Exists only while a server-mode push or phone request is in the callback, so OnCancel
        /// has an effect only during that window.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Written by the poll loop on the worker thread and read by RunWorkerCompleted once the
        /// worker is done.
        /// </summary>
        private DuoAuthenticationStatusResponse duoAuthenticationStatusResponse;
        /// <summary>
        /// Set by a button handler before the worker starts and read by DoWork to choose the Duo
        /// method.
        /// </summary>
        private DuoCapability selectedCapability;

        public DuoAuthenticationWindow(DuoDevice selectedDevice, TwoFactorUsageMode twoFactorUsageMode) : this(
            selectedDevice, twoFactorUsageMode, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Runs DoWork off the UI thread and raises RunWorkerCompleted afterwards; cancellation
        /// support lets Destroy stop the poll loop.
        /// </summary>
        private readonly BackgroundWorker worker = new BackgroundWorker();

        private DuoAuthenticationWindow(DuoDevice selectedDevice, TwoFactorUsageMode twoFactorUsageMode,
            Builder builder) : base(builder.GetRawOwnedObject("DuoAuthenticationWindow"))
        {
            // Must come before any widget field is touched, since Autoconnect is what assigns
            // them.
            builder.Autoconnect(this);
            this.Translate();

            this.selectedDevice = selectedDevice;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += DoWork;
            worker.RunWorkerCompleted += RunWorkerCompleted;
            this.twoFactorUsageMode = twoFactorUsageMode;

            if (this.selectedDevice == null)
            {
                lblDevice.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.lblNoSelectedDevice;
            }
            else
            {
                SetSelectedDevice(this.selectedDevice);
            }
        }

        #region Properties

        /// <summary>
        /// Getter/setter the function to get the duo authentication choice.
        /// </summary>
        public Func<DuoCapability, string, string, CancellationToken?, RDMSLoginInfo> GetDuoAuthenticationChoice { get; set; }

        /// <summary>
        /// Getter/setter the account name
        /// </summary>
        /// <returns>The account name</returns>
        public String AccountName
        {
            get { return txtAccount.Text; }
            set { txtAccount.Text = value; }
        }

        /// <summary>
        /// Getter/setter if the connection is allowed by the MFA provider
        /// </summary>
        public Boolean IsAllowed { get; set; }

        /// <summary>
        /// Getter/setter the passcode
        /// </summary>
        public string Passcode { get; set; }

        /// <summary>
        /// Getter/setter the rdms login info
        /// </summary>
        public RDMSLoginInfo RDMSLoginInfo { get; set; }

        #endregion

        /// <summary>
        /// CancelAsync only sets CancellationPending, which the direct-mode poll loop checks each
        /// pass; a server-mode callback is not stopped by it.
        /// </summary>
        public override void Destroy()
        {
            worker.CancelAsync();
            base.Destroy();
        }

        #region Private Methods

        /// <summary>
        /// A button is sensitive only if the device lists that capability, e.g. a device with Push
        /// and Sms leaves the phone button disabled. Called again after a failed server-mode
        /// attempt to re-enable buttons the click handlers disabled.
        /// </summary>
        private void SetSelectedDevice(DuoDevice device)
        {
            lblDevice.Text = device.DisplayName;
            butDuoPush.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Push);
            butPhone.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Phone);
            butSendSMS.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Sms);
            lblPasscode.Text = device.Type == "token" ? UIResources.lblHardwareTokenPasscode : UIResources.lblPasscode;
        }

        private void DoWork(object sender, DoWorkEventArgs args)
        {
            
            // In server mode the callback does the whole exchange and fills RDMSLoginInfo, so none
            // of the polling below runs.
            if (twoFactorUsageMode == TwoFactorUsageMode.OnlyServerMfaProvider)
            {
                // Only push and phone get a token, since both wait on the user answering on the
                // device; SMS gets null.
                cancellationTokenSource = selectedCapability == DuoCapability.Push || selectedCapability == DuoCapability.Phone ? new CancellationTokenSource() : null;
                try
                {
                    // The passcode is empty here because typed passcodes go through OnValidate
                    // instead.
                    RDMSLoginInfo = GetDuoAuthenticationChoice.Invoke(selectedCapability, selectedDevice.Device,String.Empty, cancellationTokenSource?.Token);

                }
                catch (Exception e)
                {
                    // TryGoOfflineException is not logged; either way RDMSLoginInfo is not
                    // assigned, so RunWorkerCompleted returns early if it is still null.
                    if (!ErrorManager.IsException<TryGoOfflineException>(e))
                    {
                        LogManager.LogSilentError(e, true);
                    }
                }
                finally
                {
                    // Cleared so a later Cancel click after the request ended does nothing.
                    cancellationTokenSource = null;
                }
                return;
            }


            DuoAuthenticationResponse response = null;

            // Any other capability leaves response null, so the poll below is skipped and the
            // completion handler returns without a result.
            switch (selectedCapability)
            {
                case DuoCapability.Phone:
                    response = DuoManager.AuthenticationByPhone(AccountName, selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), true);
                    break;
                case DuoCapability.Push:
                    response = DuoManager.AuthenticationByPush(AccountName, selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), true);
                    break;
                case DuoCapability.Sms:
                    response = DuoManager.AuthenticationBySms(AccountName, selectedDevice.Device, NetworkUtils.GetPublicIPAddress(), false);
                    break;
                default:
                    break;
            }

            //Wait for the server to response.
            if (!String.IsNullOrEmpty(response?.TxID))
            {
                
                // Loops until the status leaves Waiting or cancellation is requested. Example:
                // first pass null, so poll; Waiting, so poll again; Success, so exit.
                while (duoAuthenticationStatusResponse == null || duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Waiting)
                {
                    //Cancel request operation
                    if (worker.CancellationPending)
                    {
                        // Marking the result cancelled makes RunWorkerCompleted return at once,
                        // without messages or a response.
                        args.Cancel = true;
                        break;
                    }

                    duoAuthenticationStatusResponse = DuoManager.AuthenticationStatus(response.TxID);
                }
            }
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args.Cancelled)
            {
                return;
            }
            // RDMSLoginInfo stays null when the callback threw or returned null.
            if (twoFactorUsageMode == TwoFactorUsageMode.OnlyServerMfaProvider)
            {
                //the user didn't finish the Duo request.
                 if (RDMSLoginInfo == null)
                    return;
            }
            if (selectedDevice == null)
                return;
            if (twoFactorUsageMode == TwoFactorUsageMode.OnlyServerMfaProvider)
            {
                //the authentication is allowed/successful

                if (RDMSLoginInfo.Result == ServerLoginResult.Succeed)
                {
                    // Respond sets the dialog result before Hide closes it for the caller.
                    this.Respond(ResponseType.Ok);
                    this.Hide();
                }
                else if(RDMSLoginInfo.Result == ServerLoginResult.Cancel)
                {
                    // A cancelled request leaves the dialog open with no message.
                    return;
                }
                else
                {
                    // A result not listed here only restores the captions below.
                    switch (RDMSLoginInfo.Result)
                    {
                        case ServerLoginResult.Failed:
                            UIManager.ShowMessage(MsgResources.UnableToValidateYourDuo);
                            SetSelectedDevice(selectedDevice);
                            break;
                        case ServerLoginResult.TwoFactorRequired:
                            UIManager.ShowMessage(MsgResources.TwofactorIsRequired);
                            SetSelectedDevice(selectedDevice);
                            break;
                     
                        case ServerLoginResult.TwoFactorTimedOut:
                            UIManager.ShowMessage(MsgResources.TwofactorTimedOut);
                            SetSelectedDevice(selectedDevice);
                            break;
                        case ServerLoginResult.TwoFactorDenied:
                            UIManager.ShowMessage(MsgResources.TwofactorUserIsDenied);
                            SetSelectedDevice(selectedDevice);
                            break;
                    }
                    // Restores the captions the click handlers replaced with "Sending...", "Sent"
                    // or "Calling...".
                    lblDuoPush.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.butDuoPush;
                    lblPhone.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.butPhone;
                    lblSendSMS.Text = Daldevel.RemoteDesktopManager.Properties.UIResources.butSendSMS;
                    return;
                }

            }
            else
            {
                // Null here means no request was started or the polling was cancelled before a
                // status arrived.
                if (duoAuthenticationStatusResponse == null || duoAuthenticationStatusResponse.AuthenticationStatusResult != DuoAuthenticationStatus.Success)
                {
                    // A warning is shown only for an explicit Failure while the dialog is still
                    // visible.
                    if (duoAuthenticationStatusResponse != null && duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Failure && this.Visible)
                    {
                        UIManager.ShowWarningMessage(MsgResources.TheRequestHasExpiredOrHasBeenDenied);
                    }


                    return;
                }

                //the authentication is allowed/successful
                IsAllowed = true;

                this.Respond(ResponseType.Ok);
                this.Hide();
                return;

            }
            
        }

        #endregion

        #region Events

        /// <summary>
        /// Each handler disables its button and starts the worker only if it is idle; a click
        /// during a run only changes the caption and selectedCapability.
        /// </summary>
        private void OnDuoPush(object sender, EventArgs args)
        {
            lblDuoPush.Text = UIResources.butSending + "...";
            butDuoPush.Sensitive = false;
            selectedCapability = DuoCapability.Push;

            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }
        }

        private void OnSendSMS(object sender, EventArgs args)
        {
            lblSendSMS.Text = UIResources.lblSent;
            butSendSMS.Sensitive = false;
            selectedCapability = DuoCapability.Sms;

            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }
        }

        private void OnPhone(object sender, EventArgs args)
        {
            lblPhone.Text = UIResources.butCalling + "...";
            butPhone.Sensitive = false;
            // A phone call also disables the SMS button.
            butSendSMS.Sensitive = false;
            selectedCapability = DuoCapability.Phone;

            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }
        }

        private void OnUseAlternate(object sender, EventArgs args)
        {
            // ResponseType.None lets the caller tell "use another method" apart from an Ok result.
            this.Respond(ResponseType.None);
            this.Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Has an effect only on a server-mode push or phone request still in progress.
            cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Runs synchronously on the UI thread, unlike the push, phone and SMS paths.
        /// </summary>
        private void OnValidate(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(txtPasscode.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.ThePasscodeIsRequired);
                return;
            }
            if (twoFactorUsageMode == TwoFactorUsageMode.OnlyServerMfaProvider)
            {
                // Capability None with an empty device id marks this as a passcode check for the
                // callback.
                RDMSLoginInfo = GetDuoAuthenticationChoice(DuoCapability.None, String.Empty, txtPasscode.Text, null);
                
                //the authentication is allowed/successful

                if (RDMSLoginInfo != null && RDMSLoginInfo.Result == ServerLoginResult.Succeed)
                {
                    this.Respond(ResponseType.Ok);
                    this.Hide();
                }
                else
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToValidateYourDuo);
                }
                return;
            }
            DuoAuthenticationResponse duoResponse = DuoManager.AuthenticationByPasscode(AccountName, txtPasscode.Text, NetworkUtils.GetPublicIPAddress(), false);

            // The dialog responds Ok whatever the status, so the caller must read IsAllowed to
            // know whether the passcode passed.
            if (duoResponse.AuthenticationStatus == DuoAuthenticationStatus.Success)
            {
                IsAllowed = true;
                Passcode = txtPasscode.Text;
            }
            else if (duoResponse.AuthenticationStatus == DuoAuthenticationStatus.Failure)
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToValidateYourDuo);
            }

            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        #endregion
    }
}

/*
 * Runs a GTK dialog that enrolls a user in Duo two-factor authentication or verifies them with it,
 * along one of two paths. When ConnectionManager.DataSource is an RDMSConnectionDataSource,
 * enrollment and device data come from a TwoFactorEntity, and each push, SMS, phone or passcode
 * step is sent to the server through client.Validate2fa. Otherwise the dialog calls Duo itself
 * through DuoManager with the data source's keys: it runs preauthentication, starts a push, SMS or
 * phone transaction and polls its status on a BackgroundWorker. Showing the window calls LoadData,
 * which picks the "notEnrolled", "noDevice" or "button" stack page, then ShowDevices picks a
 * device and SetSelectedDevice enables the buttons that device supports. Every exit calls Respond
 * then Hide, after which callers read AccountName, SelectedDevice, SelectedCapability,
 * ValidationCode, AllowWithout2FA and CanConfigureLater.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Builder = Gtk.Builder;
using UI = Gtk.Builder.ObjectAttribute;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Windows.TwoFactorAuthentication
{
    // ReSharper disable once UnusedMember.Global
    // ReSharper disable once AssignNullToNotNullAttribute
    public class DuoConfigurationWindow : TwoFactorWindow
    {
        /// <summary>
        /// The Builder.Object fields are filled by builder.Autoconnect(this) in the private
        /// constructor from widgets whose ids match the field names, so they are null until that
        /// call.
        /// </summary>
        [Builder.Object] private readonly Box panel;
        [Builder.Object] private readonly Entry txtAccount;
        /// <summary>
        /// Holds the pages "notEnrolled", "noDevice" and "button"; SetControlStates reads
        /// VisibleChildName to hide Validate on the enrollment page.
        /// </summary>
        [Builder.Object] private readonly Stack stack;
        
        [Builder.Object] private readonly Label lblYouAreNotEnrolled;
        [Builder.Object] private readonly LinkButton lnkEnroll;
        [Builder.Object] private readonly LinkButton lnkRefresh;
        
        [Builder.Object] private readonly Label lblPasscode;
        [Builder.Object] private readonly Entry txtPasscode;
        [Builder.Object] private readonly Label lblDevice;
        
        [Builder.Object] private readonly Label lblDuoPush;
        [Builder.Object] private readonly Button butDuoPush;
        [Builder.Object] private readonly Label lblSendSMS;
        [Builder.Object] private readonly Button butSendSMS;
        [Builder.Object] private readonly Label lblPhone;
        [Builder.Object] private readonly Button butPhone;

        /// <summary>
        /// Shown only when canConfigureLater is true; while it is checked, OnValidate closes with
        /// Ok without asking for a passcode.
        /// </summary>
        [Builder.Object] private readonly CheckButton chkPreConfigured;

        [Builder.Object] private readonly Button butValidate;

        /// <summary>
        /// Polls the status of the transaction in txid. Its handlers, and those of worker, are
        /// attached only in the non-RDMS branch of LoadData.
        /// </summary>
        private readonly BackgroundWorker duoAuthenticationWorker = new BackgroundWorker();

        /// <summary>
        /// Set once in the constructor from ConnectionManager.DataSource, not from the dataSource
        /// argument.
        /// </summary>
        private readonly bool isRDMSDataSource;

        /// <summary>
        /// A non-empty id together with administrator rights makes LoadData fetch that user's
        /// entity and makes SetControlStates show the refresh link.
        /// </summary>
        private readonly Guid userID;

        private readonly BackgroundWorker worker = new BackgroundWorker();

        /// <summary>
        /// Set only on the RDMS path; OnValidate uses it to re-enable the SMS or Phone button after
        /// a rejected passcode.
        /// </summary>
        private DuoCapability currentDuoCapability = DuoCapability.None;

        /// <summary>
        /// Null means no status has been fetched yet. The poll loop runs while it is null or
        /// Waiting, and DuoAuthenticationCompleted sets it back to null so the next transaction
        /// starts fresh.
        /// </summary>
        private DuoAuthenticationStatusResponse duoAuthenticationStatusResponse;
        private string enrollUrl;
        /// <summary>
        /// Set only by ShowDevices on an empty list; once true, it keeps Validate insensitive
        /// unless the pre-configured box is checked.
        /// </summary>
        private bool noDevicesFound;

        /// <summary>
        /// Written by WorkerDoWork on the worker thread and handed to ShowDevices in
        /// WorkerCompleted.
        /// </summary>
        private List<DuoDevice> returnDevices = new List<DuoDevice>();
        private DuoDevice selectedDevice;
        /// <summary>
        /// Transaction id returned by a push, SMS or phone request and polled by
        /// DuoAuthenticationDoWork; it is empty when no transaction is running.
        /// </summary>
        private string txid = string.Empty;

        /// <summary>
        /// Creates one builder and passes it on, so the base window widget and the autoconnected
        /// fields come from the same builder.
        /// </summary>
        public DuoConfigurationWindow(bool canConfigureLater, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode,
            Guid userID)
            : this(canConfigureLater, dataSource, twoFactorUsageMode, userID,
                Helpers.BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// On the RDMS path during login, the public IP is looked up only if the server's security
        /// forces public IP validation. Otherwise it returns an empty string, so RDMS + Login + not
        /// forced gives "". Every other case always looks up the IP.
        /// </summary>
        private string GetPublicIPAddress()
        {
            if (isRDMSDataSource && TwoFactorUsageMode == TwoFactorUsageMode.Login)
            {
                if (ConnectionManager.DataSource is RDMSConnectionDataSource dataSource &&
                    dataSource.Security.ForcePublicIPValidation())
                {
                    return NetworkUtils.GetPublicIPAddress();
                }

                return string.Empty;
            }

            return NetworkUtils.GetPublicIPAddress();
        }

        /// <summary>
        /// The base receives "MainWidget" first. Autoconnect must run before any widget field is
        /// touched, and Translate runs after it so it sees the connected widgets.
        /// </summary>
        private DuoConfigurationWindow(bool canConfigureLater, BaseConnectionDataSource dataSource, TwoFactorUsageMode twoFactorUsageMode,
            Guid userID, Builder builder)
            : base(canConfigureLater, builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);

            Helpers.BuilderHelper.Translate(this);

            // The colon is added after translation, so it follows whatever text the resource
            // supplies.
            lblYouAreNotEnrolled.Text = UIResources.lblYouAreNotEnrolled + ":";

            // The checkbox shows canConfigureLater, but the CanConfigureLater property stays false
            // until OnValidate runs with the box checked.
            chkPreConfigured.Visible = canConfigureLater;
            DataSource = dataSource;
            TwoFactorUsageMode = twoFactorUsageMode;

            isRDMSDataSource = ConnectionManager.DataSource is RDMSConnectionDataSource;
            this.userID = userID;
        }

        /// <summary>
        /// Bound directly to the account entry. LoadData reads it when the window is shown, so
        /// callers must set it before showing; every Duo call uses it as the user name.
        /// </summary>
        public string AccountName
        {
            get => txtAccount.Text;
            set => txtAccount.Text = value;
        }

        /// <summary>
        /// Set to true when preauthentication answers Allow, meaning the dialog closed with Ok
        /// without any second factor.
        /// </summary>
        public bool AllowWithout2FA { get; set; }

        public bool CanConfigureLater { get; private set; }

        public string Key => string.Empty;

        public DuoCapability SelectedCapability { get; private set; }

        public DuoDevice SelectedDevice => selectedDevice;

        public TwoFactorUsageMode TwoFactorUsageMode { get; set; }

        /// <summary>
        /// Reads the passcode entry as it stands, so its value is only meaningful after the dialog
        /// has closed.
        /// </summary>
        public string ValidationCode => txtPasscode.Text;

        private BaseConnectionDataSource DataSource { get; set; }

        /// <summary>
        /// Workers are started only on the non-RDMS path, so the RDMS case returns at once.
        /// CancelAsync only raises CancellationPending, which each loop checks at its next pass of
        /// up to one second.
        /// </summary>
        public override void Destroy()
        {
            if (isRDMSDataSource)
                return;
            
            worker.CancelAsync();
            duoAuthenticationWorker.CancelAsync();
            base.Destroy();
        }

        /// <summary>
        /// When the pre-configured box is checked, the device panel is frozen and Validate is
        /// offered so the dialog can close. Otherwise Validate is hidden on the enrollment page and
        /// disabled when no device exists.
        /// </summary>
        private void SetControlStates()
        {
            if (chkPreConfigured.Active)
            {
                panel.Sensitive = false;
                butValidate.Visible = true;
                butValidate.Sensitive = true;
            }
            else
            {
                panel.Sensitive = true;
                butValidate.Visible = stack.VisibleChildName != "notEnrolled";
                butValidate.Sensitive = !noDevicesFound;
            }

            lnkRefresh.Visible = userID != Guid.Empty && SecurityManager.IsAdministrator;
        }



        /// <summary>
        /// Fills the stack from one of two sources: the RDMS path reads a stored TwoFactorEntity
        /// and needs no network call here, while the other path configures DuoManager and calls Duo
        /// preauthentication. Either may end the dialog at once.
        /// </summary>
        private void LoadData()
        {
            if (isRDMSDataSource)
            {
                TwoFactorEntity entity;
                // An administrator editing a specific user loads that user's DuoWeb entity; anyone
                // else uses the entity returned at login.
                if (userID != Guid.Empty && SecurityManager.IsAdministrator)
                {
                    entity = ConnectionManager.DataSource.GetBaseUserTwoFactorEntity(userID,
                        TwoFactorAuthenticationType.DuoWeb);
                }
                else
                {
                    entity = ((RDMSConnectionDataSource)ConnectionManager.DataSource).LoginInfo.TwoFactorEntity;
                }


                if (entity.DuoIsNotEnroled)
                {
                    enrollUrl = entity.DuoEnrollUrl;
                    stack.SetVisibleChildFull("notEnrolled", StackTransitionType.None);
                }
                else
                {
                    ShowDevices(entity.DuoDevices);
                }


                // Runs after the page is chosen, so Validate's visibility matches the page.
                SetControlStates();
                return;
            }

            worker.WorkerSupportsCancellation = true;
            worker.DoWork += WorkerDoWork;
            worker.RunWorkerCompleted += WorkerCompleted;

            duoAuthenticationWorker.WorkerSupportsCancellation = true;
            duoAuthenticationWorker.DoWork += DuoAuthenticationDoWork;
            duoAuthenticationWorker.RunWorkerCompleted += DuoAuthenticationCompleted;

            DuoSettingsEntity duoSettings = new DuoSettingsEntity
            {
                IntegrationKey = DataSource.DuoIntegrationKey,
                SecretKey = DataSource.DuoSecretKey,
                ApiHostname = DataSource.DuoApiHostname,
                DuoUsername = DataSource.DuoUsername
            };

            // The settings must be set before Preauthentication, and every later DuoManager call
            // uses them too.
            DuoManager.SetSettings(duoSettings.IntegrationKey, duoSettings.SecretKey, duoSettings.ApiHostname);

            PreauthResponse preauth =
                DuoManager.Preauthentication(txtAccount.Text, GetPublicIPAddress(), string.Empty);

            // Any non-OK status shows an error and returns, leaving the dialog open without
            // calling SetControlStates.
            if (preauth.Status != DuoStatus.OK)
            {
                UIManager.ShowErrorMessage(MsgResources.UnableToConnectToDuo);
                return;
            }

            if (preauth.DuoPreAuthResult == DuoPreAuthResult.EnrollRequired)
            {
                enrollUrl = preauth.EnrollPortalUrl;
                stack.SetVisibleChildFull("notEnrolled", StackTransitionType.None);
            }
            else if (preauth.DuoPreAuthResult == DuoPreAuthResult.Auth)
            {
                ShowDevices(preauth.Devices);

                // selectedDevice is still null when the device list was empty or the chooser was
                // cancelled with no earlier choice; in that case the dialog closes with Cancel.
                if (selectedDevice == null)
                {
                    Respond(ResponseType.Cancel);
                    Hide();
                    return;
                }
            }
            else if (preauth.DuoPreAuthResult == DuoPreAuthResult.Deny)
            {
                UIManager.ShowWarningMessage(MsgResources.StatusUserDeny);
                Respond(ResponseType.Cancel);
                Hide();
                return;
            }
            else if (preauth.DuoPreAuthResult == DuoPreAuthResult.Allow)
            {
                // Duo allows this user without a second factor, so the dialog closes with Ok and
                // callers can tell from AllowWithout2FA.
                AllowWithout2FA = true;
                UIManager.ShowMessage(MsgResources.UserAutomaticAccepted);
                Respond(ResponseType.Ok);
                Hide();
                return;
            }

            // Reached for EnrollRequired, for Auth with a device chosen, and for any other
            // preauthentication result.
            SetControlStates();
        }

        /// <summary>
        /// Each method button is enabled only when the device lists that capability. A device of
        /// type "token" changes the passcode label, and calling this again restores buttons
        /// disabled while a request was sent.
        /// </summary>
        private void SetSelectedDevice(DuoDevice device)
        {
            lblDevice.Text = device.DisplayName;

            butDuoPush.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Push);
            butPhone.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Phone);
            butSendSMS.Sensitive = device.CapabilitiesType.Contains(DuoCapability.Sms);

            lblPasscode.Text = device.Type == "token" ? UIResources.lblHardwareTokenPasscode : UIResources.lblPasscode;
        }

        /// <summary>
        /// With 0 devices or null it shows the "noDevice" page; with 1 it takes it directly; with
        /// more it opens a modal chooser. Cancelling the chooser keeps any earlier selectedDevice
        /// and only changes the label.
        /// </summary>
        private void ShowDevices(List<DuoDevice> devices)
        {
            if (devices == null || devices.Count == 0)
            {
                stack.SetVisibleChildFull("noDevice", StackTransitionType.None);
                butValidate.Sensitive = false;
                noDevicesFound = true;
                return;
            }

            stack.SetVisibleChildFull("button", StackTransitionType.None);
            // Called after switching to "button", so Validate becomes visible again.
            SetControlStates();

            if (devices.Count > 1)
            {
                DuoChooseDeviceWindow dialog = new DuoChooseDeviceWindow(devices);

                try
                {
                    if (dialog.Run() != (int)ResponseType.Ok)
                    {
                        lblDevice.Text = UIResources.lblNoSelectedDevice;
                        return;
                    }

                    selectedDevice = dialog.SelectedDevice;
                }
                finally
                {
                    // The chooser is destroyed in finally, whether the user picked a device or
                    // cancelled.
                    dialog.Destroy();
                }
            }
            else
            {
                selectedDevice = devices[0];
            }

            SetSelectedDevice(selectedDevice);
        }

        /// <summary>
        /// The request is sent synchronously on the calling thread; only the status polling runs in
        /// the background. An unknown capability returns without starting anything.
        /// </summary>
        private void AuthenticateByAsync(DuoCapability capability)
        {
            if (worker.IsBusy)
                return;

            DuoAuthenticationResponse duoAuthenticationResponse;
            
            string publicIpAddress = GetPublicIPAddress();
            
            switch (capability)
            {
                case DuoCapability.Phone:
                    duoAuthenticationResponse =
                        DuoManager.AuthenticationByPhone(AccountName, selectedDevice.Device, publicIpAddress, true);
                    break;
                case DuoCapability.Push:
                    duoAuthenticationResponse =
                        DuoManager.AuthenticationByPush(AccountName, selectedDevice.Device, publicIpAddress, true);
                    break;
                case DuoCapability.Sms:
                    duoAuthenticationResponse =
                        DuoManager.AuthenticationBySms(AccountName, selectedDevice.Device, publicIpAddress, true);
                    break;
                default:
                    return;
            }

            // txid is stored before RunWorkerAsync, so the poll loop queries this transaction.
            SelectedCapability = capability;
            txid = duoAuthenticationResponse.TxID;
            duoAuthenticationWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Waits 1 s, then fetches the status, and repeats until the status is anything other than
        /// Waiting. Cancellation is checked before each wait; for example, three Waiting replies
        /// followed by Allow take about 4 s.
        /// </summary>
        private void DuoAuthenticationDoWork(object sender, DoWorkEventArgs e)
        {
            while (duoAuthenticationStatusResponse == null ||
                   duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Waiting)
            {
                if (duoAuthenticationWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                Thread.Sleep(1000);

                duoAuthenticationStatusResponse = DuoManager.AuthenticationStatus(txid);
            }
        }

        /// <summary>
        /// Allow closes the dialog with Ok. Deny, when a connection was attempted, shows a message
        /// and re-enables the device's buttons. Any other outcome, or a cancellation, only clears
        /// the transaction state.
        /// </summary>
        private void DuoAuthenticationCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled && duoAuthenticationStatusResponse != null)
            {
                if (duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Allow)
                {
                    Respond(ResponseType.Ok);
                    Hide();
                    return;
                }


                if (duoAuthenticationStatusResponse.AuthenticationStatusResult == DuoAuthenticationStatus.Deny &&
                    duoAuthenticationStatusResponse.AuthenticationStatusAttempt !=
                    DuoAuthenticationStatusAttempt.NoConnectionAttempted)
                {
                    UIManager.ShowMessage(MsgResources.UnableToValidateYourDuo);
                    SetSelectedDevice(selectedDevice);
                }
            }

            // Resetting here lets the next AuthenticateByAsync poll a new transaction instead of
            // leaving its loop at once on a stale result.
            duoAuthenticationStatusResponse = null;
            txid = string.Empty;
        }

        /// <summary>
        /// After enrollment starts, runs preauthentication every second until Duo answers Auth with
        /// at least one device. It then waits 5 s and runs preauthentication again, taking that
        /// second device list as the result.
        /// </summary>
        private void WorkerDoWork(object sender, DoWorkEventArgs args)
        {
            bool isCheckingFinish = false;

            while (!isCheckingFinish)
            {
                if (worker.CancellationPending)
                {
                    args.Cancel = true;
                    return;
                }

                Thread.Sleep(1000);

                string publicIpAddress = GetPublicIPAddress();
                PreauthResponse preauth = DuoManager.Preauthentication(txtAccount.Text, publicIpAddress, string.Empty);
                if (preauth.DuoPreAuthResult == DuoPreAuthResult.Auth && preauth.Devices.Count > 0)
                {
                    Thread.Sleep(5000);
                    preauth = DuoManager.Preauthentication(txtAccount.Text, publicIpAddress, string.Empty);
                    returnDevices = preauth.Devices;
                    isCheckingFinish = true;
                }
            }
        }

        /// <summary>
        /// A list that is not cancelled goes to ShowDevices, which moves the stack off the
        /// enrollment page or onto "noDevice" if the list is empty.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (!args.Cancelled)
            {
                ShowDevices(returnDevices);
            }
        }

        #region *** Event ***
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnShown(object sender, EventArgs args)
        {
            // Loads when the window is shown, not when it is built. SetControlStates runs again
            // because some LoadData branches return without calling it.
            LoadData();
            SetControlStates();
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnDuoPush(object sender, EventArgs args)
        {
            // The label and disabled button mark the request as in progress; they are restored
            // only when the RDMS validation fails or a Duo denial calls SetSelectedDevice.
            lblDuoPush.Text = UIResources.butSending + "...";
            butDuoPush.Sensitive = false;

            if (isRDMSDataSource)
            {
                RDMSWebApiClient client = ((RDMSConnectionDataSource)ConnectionManager.DataSource).Client;
                if (client == null)
                    return;

                TwoFactorInfo twoFactorInfo = new TwoFactorInfo()
                {
                    DuoSelectedDeviceID = selectedDevice.Device,
                    DuoSelectedCapability = DuoCapability.Push,
                    AuthenticationType = TwoFactorAuthenticationType.DuoWeb,
                    AccountName = AccountName
                };

                // Recorded before the server call, so OnValidate knows which method was tried
                // last.
                currentDuoCapability = DuoCapability.Push;

                // On the RDMS path the server performs the push and answers synchronously; true
                // closes the dialog with Ok.
                if (client.Validate2fa(twoFactorInfo))
                {
                    Respond(ResponseType.Ok);
                    Hide();
                    return;
                }

                UIManager.ShowErrorMessage(MsgResources.TwoFactorValidationFailed);
                butDuoPush.Sensitive = true;
                lblDuoPush.Text = UIResources.butDuoPush;
            }
            else
            {
                AuthenticateByAsync(DuoCapability.Push);
            }
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnSendSMS(object sender, EventArgs args)
        {
            // The SMS only delivers a code, so the result of Validate2fa is not checked here; the
            // user types the code and clicks Validate.
            lblSendSMS.Text = UIResources.lblSent;
            butSendSMS.Sensitive = false;

            if (isRDMSDataSource)
            {
                RDMSWebApiClient client = ((RDMSConnectionDataSource)ConnectionManager.DataSource).Client;
                if (client == null)
                    return;

                TwoFactorInfo twoFactorInfo = new TwoFactorInfo()
                {
                    DuoSelectedDeviceID = selectedDevice.Device,
                    DuoSelectedCapability = DuoCapability.Sms,
                    AuthenticationType = TwoFactorAuthenticationType.DuoWeb,
                    AccountName = AccountName
                };

                client.Validate2fa(twoFactorInfo);

                // Lets OnValidate re-enable the SMS button if the typed code is rejected.
                currentDuoCapability = DuoCapability.Sms;
            }
            else
            {
                AuthenticateByAsync(DuoCapability.Sms);
            }
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnPhone(object sender, EventArgs args)
        {
            // Works like the push handler: on the RDMS path the server's answer to the call
            // decides whether the dialog closes or the button is restored.
            lblPhone.Text = UIResources.butCalling + "...";
            butPhone.Sensitive = false;

            if (isRDMSDataSource)
            {
                RDMSWebApiClient client = ((RDMSConnectionDataSource)ConnectionManager.DataSource).Client;
                if (client == null)
                    return;

                TwoFactorInfo twoFactorInfo = new TwoFactorInfo()
                {
                    DuoSelectedDeviceID = selectedDevice.Device,
                    DuoSelectedCapability = DuoCapability.Phone,
                    AuthenticationType = TwoFactorAuthenticationType.DuoWeb,
                    AccountName = AccountName
                };

                currentDuoCapability = DuoCapability.Phone;

                if (client.Validate2fa(twoFactorInfo))
                {
                    Respond(ResponseType.Ok);
                    Hide();
                    return;
                }

                UIManager.ShowErrorMessage(MsgResources.TwoFactorValidationFailed);
                butPhone.Sensitive = true;
                lblPhone.Text = UIResources.butPhone;
            }
            else
            {
                AuthenticateByAsync(DuoCapability.Phone);
            }
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnRefresh(object sender, EventArgs args)
        {
            // Reloads the entity or preauthentication; the link is visible only to administrators
            // editing a specific user.
            LoadData();
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnEnroll(object sender, EventArgs args)
        {
            // Opens the enrollment page with xdg-open, then starts the preauthentication poll
            // unless it is already running, so repeated clicks reopen the page without starting a
            // second poll.
            Process.Start("xdg-open", enrollUrl);

            if (worker.IsBusy)
                return;

            worker.RunWorkerAsync();
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnValidate(object sender, EventArgs args)
        {
            // Checked first: with configure-later chosen, no passcode is needed and
            // CanConfigureLater tells the caller the setup was deferred.
            if (chkPreConfigured.Visible && chkPreConfigured.Active)
            {
                CanConfigureLater = true;
                Respond(ResponseType.Ok);
                Hide();
                return;
            }
            
            // An empty passcode is rejected before any network call on both paths.
            if (string.IsNullOrEmpty(txtPasscode.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.ThePasscodeIsRequired);
                return;
            }

            if (isRDMSDataSource)
            {
                RDMSWebApiClient client = ((RDMSConnectionDataSource)ConnectionManager.DataSource).Client;
                RDMSLoginInfo loginInfo = ((RDMSConnectionDataSource)ConnectionManager.DataSource).LoginInfo;
                // With no client or login info, the dialog closes with Ok without sending the
                // passcode.
                if (client == null || loginInfo == null)
                {
                    Respond(ResponseType.Ok);
                    Hide();
                    return;
                }

                // The passcode goes to the server only when login reported Success2FADuoRequired;
                // any other result falls through to Ok. Key and ValidationCode both carry the
                // code, and capability None marks it as a passcode check.
                if (loginInfo.Result == ServerLoginResult.Success2FADuoRequired)
                {
                    TwoFactorInfo twoFactorInfo = new TwoFactorInfo()
                    {
                        DuoSelectedDeviceID = selectedDevice.Device,
                        DuoSelectedCapability = DuoCapability.None,
                        AuthenticationType = TwoFactorAuthenticationType.DuoWeb,
                        Key = txtPasscode.Text,
                        ValidationCode = txtPasscode.Text,
                        AccountName = AccountName
                    };

                    // On rejection, both labels are restored and only the button of the method
                    // last used is re-enabled; for example, after an SMS, butSendSMS becomes
                    // clickable again.
                    if (client.Validate2fa(twoFactorInfo) == false)
                    {
                        lblSendSMS.Text = UIResources.butSendSMS;
                        lblPhone.Text = UIResources.butPhone;

                        if (currentDuoCapability == DuoCapability.Sms)
                            butSendSMS.Sensitive = true;

                        if (currentDuoCapability == DuoCapability.Phone)
                            butPhone.Sensitive = true;

                        UIManager.ShowErrorMessage(MsgResources.TwoFactorValidationFailed);
                        return;
                    }
                }
            }
            else
            {
                // On the direct path only a Deny result keeps the dialog open; any other status
                // falls through and closes it with Ok.
                string publicIpAddress = GetPublicIPAddress();
                if (DuoManager.AuthenticationByPasscode(AccountName, txtPasscode.Text, publicIpAddress, false)
                        .AuthenticationStatus == DuoAuthenticationStatus.Deny)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToValidateYourDuo);
                    return;
                }
            }

            Respond(ResponseType.Ok);
            Hide();
        }


        /// <summary>
        /// Toggling the configure-later box only recomputes the control states; nothing is saved
        /// until Validate.
        /// </summary>
        private void OnConfigureLaterToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }
        #endregion
    }
}

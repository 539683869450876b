/*
 * Shows a modal dialog that collects a two-factor validation code for the account in a
 * TwoFactorInfo and reports the user's choice through the dialog response. The constructor fills
 * the account field and sets control visibility and sensitivity from the authentication type. For
 * e-mail or SMS methods it asks the current data source to send a code, and the resend button
 * repeats that request. Each key change re-runs SetControlStates, so the connect button tracks
 * whether a code was typed. After the dialog closes, callers read the response together with
 * GoOffline and ValidationCode. ShowGoOffline and IsTwoFactor are read here but never assigned
 * inside the class.
 */
using Client.Helpers;
using Client.Windows.Preferences;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Utils;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Gtk;
using System;
using Action = System.Action;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.RDMS
{
    public class RDMS2FAWindow : BaseModalDialog
    {
        #region Variables

        private string emailTwoFactorSent;
        private bool isDuo;
        private bool isEmailAuthenticationType;
        private bool isTwoFactor;
        [Builder.Object] private readonly Image imgGoogleAuthenticator;
        [Builder.Object] private readonly Label lblKey;
        [Builder.Object] private readonly Entry txtValidationCode;
        [Builder.Object] private readonly Entry txtAccount;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butGoOffline;
        [Builder.Object] private readonly Button butConnect;
        [Builder.Object] private readonly Button butResendValidation;
        [Builder.Object] private readonly CheckButton chkTrustDevice;
        private TwoFactorInfo twoFactorInfo;
        private string twoFactorType;

        #endregion

        #region Constructors

        /// <summary>
        /// Delegates to the private constructor with a builder from BuilderHelper.CreateBuilder;
        /// the [Builder.Object] fields are bound to that builder's widgets.
        /// </summary>
        public RDMS2FAWindow(TwoFactorInfo twoFactorInfo, bool isFirstAttempt) : this(twoFactorInfo, isFirstAttempt, BuilderHelper.CreateBuilder())
        {
        }

        private readonly bool firstAttempt = true;
        private RDMS2FAWindow(TwoFactorInfo twoFactorInfo, bool isFirstAttempt, Builder builder) : base(builder.GetRawOwnedObject("Window"))
        {
            // Autoconnect must run first: it fills the [Builder.Object] fields and wires the
            // handlers, and every later step, starting with txtAccount, dereferences those fields.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            this.twoFactorInfo = twoFactorInfo;
            txtAccount.Text = this.twoFactorInfo.AccountName;
            // SetControlStates reads twoFactorInfo, so it has to run after that field is assigned.
            SetControlStates();
            if (firstAttempt)
            {
                SendConfigurationTwoFactorEmail(this.twoFactorInfo);
            }
        }

        #endregion

        #region Properties

        public bool ShowGoOffline
        {
            get;
            set;
        }

        public bool IsTwoFactor
        {
            get;
            set;
        }

        public bool GoOffline
        {
            get;
            set;
        }

        public string ValidationCode
        {
            get => txtValidationCode.Text;
            set => txtValidationCode.Text = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Requests a code only when all three guards pass: the active data source is RDMS, the
        /// account name is non-empty, and the method is e-mail or SMS; any other case returns
        /// without doing anything. Example: a Duo account on an RDMS source stops at the third
        /// check and nothing is sent. The as-cast with ?. means a data source object of another
        /// class is skipped rather than throwing.
        /// </summary>
        private static void SendConfigurationTwoFactorEmail(TwoFactorInfo info)
        {
            if (ConnectionManager.DataSource.DataSourceType != DataSourceType.RDMS)
            {
                return;
            }

            if (string.IsNullOrEmpty(info.AccountName))
            {
                return;
            }

            if (!(info.AuthenticationType == TwoFactorAuthenticationType.EMail || info.AuthenticationType == TwoFactorAuthenticationType.SMS))
            {
                return;
            }

            (ConnectionManager.DataSource as RDMSConnectionDataSource)?.SendValidationCode();
        }

        /// <summary>
        /// Recomputes control state from twoFactorInfo and the current entry text; it runs at
        /// construction and after every key change. Resend is shown only for e-mail and SMS, where
        /// a code can be sent again.
        /// </summary>
        private void SetControlStates()
        {
            butGoOffline.Visible = !ShowGoOffline || !OfflineManager.OfflineModeAvailable(DataSourceService.DataSource);
            butResendValidation.Visible = twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.EMail || twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.SMS;
            // Connect stays insensitive until the entry holds at least one character.
            butConnect.Sensitive = txtValidationCode.Text != String.Empty;
            // For Duo the code entry and its label are hidden, because no typed code is expected.
            txtValidationCode.Visible = lblKey.Visible = !(twoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.Duo);
        }

        #endregion

        #region UI Events

        private void OnKeyChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// GoOffline is set before responding so a caller checking the flag after the dialog
        /// returns sees it; the Reject response keeps this case apart from Cancel.
        /// </summary>
        private void OnGoOffline(object sender, EventArgs args)
        {
            GoOffline = true;
            this.Respond(ResponseType.Reject);
            Hide();
        }

        /// <summary>
        /// Blocks the Ok response only when the caller flagged IsTwoFactor, the code is empty and
        /// the method is not Duo; Duo is exempt because its entry is hidden. Otherwise the dialog
        /// responds Ok and hides, and the code stays readable through ValidationCode.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (IsTwoFactor && string.IsNullOrEmpty(ValidationCode) && twoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.Duo)
            {
                UIManager.ShowValidationMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TwofactorIsRequired);
                return;
            }

            this.Respond(ResponseType.Ok);
            Hide();
        }

        private void OnCancel(object sender, EventArgs args)
        {
            this.Respond(ResponseType.Cancel);
            Hide();
        }

        /// <summary>
        /// Goes through the same guarded path as the constructor, so it does nothing for non-RDMS
        /// sources or for methods other than e-mail and SMS.
        /// </summary>
        private void OnResendValidationCode(object sender, EventArgs args)
        {
            SendConfigurationTwoFactorEmail(twoFactorInfo);
        }

        #endregion
    }
}

/*
 * Supplies two-factor passcodes for Dashlane login by showing a dialog through Kernel.UIService
 * and turning the outcome into a Passcode. Both provider overrides go through GetPasscode, which
 * calls GetAnswer. An empty answer becomes Passcode.Cancel, and the email path maps a "resend"
 * answer to Passcode.Resend.
 */
#region

using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.Dashlane;

#endregion

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashlaneUI : Ui
    {
        /// <summary>
        /// Static, so the remember choice from the last completed dialog is shared by every
        /// instance and reused by later passcodes.
        /// </summary>
        private static bool RememberMe { get; set; }

        public override Passcode ProvideEmailPasscode(int attempt)
        {
            // A nonzero attempt means the previous code was rejected, so the error is shown before
            // asking again.
            if (attempt > 0)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.DashlaneEmailSecurityTokenInvalid);
            }
            Passcode passcode = GetPasscode(DashlanePasscodeType.Email);

            return passcode.Code == "resend" ? Passcode.Resend : passcode;
        }

        public override Passcode ProvideGoogleAuthPasscode(int attempt)
        {
            if (attempt > 0)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.DashlaneGoogleAuthCodeInvalid);
            }
            return GetPasscode(DashlanePasscodeType.GoogleAuth);
        }

        private static string GetAnswer(DashlanePasscodeType passcodeType)
        {
            string result;
            var descriptor = Kernel.UIService.ShowDashlaneTwoFactorLogin(passcodeType);
            
            if (descriptor.Retry)
            {
                return "resend";
            }

            if (descriptor.Canceled)
            {
                return string.Empty;
            }
            result = descriptor.Result;
            RememberMe = descriptor.Remember;

            // Trimming turns " 123456 " into "123456"; a whitespace-only entry becomes empty and
            // is then handled as a cancel.
            return !string.IsNullOrEmpty(result) ? result.Trim() : string.Empty;
        }

        private static Passcode GetPasscode(DashlanePasscodeType passcodeType)
        {
            string answer = GetAnswer(passcodeType);

            return (answer != string.Empty) ? new Passcode(answer, RememberMe) : Passcode.Cancel;
        }
    }
}

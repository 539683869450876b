/*
 * Adapts the TrueKey library's Ui callbacks to the window held in Form. Each callback writes a
 * prompt, enables only the buttons for the answers the library accepts, runs the window, and maps
 * the string left in Form.Answer to a library Answer. The work runs through the InvokingTask's
 * InvokeAndWait, and its result is returned to the library. Form must be set before the library
 * calls back, which TrueKeyUIWindow.OpenVault does.
 */
using Core;
using Daldevel.RemoteDesktopManager.Properties;
using PasswordManagerAccess.TrueKey;
using System;

namespace Client.Windows.TrueKey
{
    public class TrueKeyUI : Ui
    {
        /// <summary>
        /// Strings the window stores in its Answer property, one per button; the callbacks switch
        /// on them. DEVICE stands for the push-to-device button, not for a particular device.
        /// </summary>
        public const string CANCEL = "cancel";
        public const string CHECK = "check";
        public const string DEVICE = "device0";
        public const string EMAIL = "email";
        public const string RESEND = "resend";

        private readonly InvokingTask invokingTask;

        public TrueKeyUI(InvokingTask invokingTask)
        {
            this.invokingTask = invokingTask;
        }

        /// <summary>
        /// The window the callbacks drive; it must be assigned before any Ask method runs.
        /// </summary>
        public TrueKeyUIWindow Form { get; set; }

        public override Answer AskToChooseOob(string[] names, string email, Answer[] validAnswers)
        {
            Func<Answer> work = delegate 
            {
                string part1 = $"{MsgResources.PleaseChooseTheTwoFactorAuthenticationMethod}\n\n";
                string part2 = $"{MsgResources.PushMessageAPushMessageWillBeSentToTheSelectedDevice}\n\n";
                string part3 = $"{string.Format(MsgResources.VerificationEmailAVerificationEmailWillBeSentToX, email)}";

                this.Form.ChangeLabelText($"{part1}{part2}{part3}");
                this.Form.SetButtonsStates(validAnswers);
                this.Form.SetDevices(names);

                this.Form.Run();

                var result = this.Form.Answer;
                // Reset so that a later prompt ending without a button press reads null instead of
                // this answer.
                this.Form.Answer = null;
                switch (result)
                {
                    case TrueKeyUI.EMAIL:
                        return Answer.Email;
                    case TrueKeyUI.DEVICE:
                        // Form.Device is the combo index plus one, so subtracting one gives the
                        // zero-based index back. For example, the second device (Active 1) gives
                        // Device 2, then index 1, then Answer.Device0 + 1.
                        var index = this.Form.Device;
                        index--;

                        return Answer.Device0 + index;
                }

                // Any other answer, null included, closes the window and reports Cancel to the
                // library.
                this.Form.Close();
                return Answer.Cancel;
            };

            return this.invokingTask.InvokeAndWait<Answer>(work);
        }

        public override Answer AskToWaitForEmail(string email, Answer[] validAnswers)
        {
            Func<Answer> work = delegate
            {
                this.Form.ChangeLabelText(string.Format(MsgResources.AVerificationEmailHasBeenSentToXPleaseCheckYourInboxConfirmAndThenpressOk, email));
                this.Form.SetButtonsStates(validAnswers);
                this.Form.Run();

                var result = this.Form.Answer;
                this.Form.Answer = null;
                // Only resend continues the flow. Every other answer, including OK's "check",
                // closes the window and returns Cancel.
                switch (result)
                {
                    case TrueKeyUI.RESEND:
                        return Answer.Resend;
                }

                this.Form.Close();
                return Answer.Cancel;
            };

            return this.invokingTask.InvokeAndWait<Answer>(work);
        }

        public override Answer AskToWaitForOob(string name, string email, Answer[] validAnswers)
        {
            Func<Answer> work = delegate
            {
                this.Form.ChangeLabelText(string.Format(MsgResources.APushMessageHasBeenSentToXPleaseCheckYourDeviceConfirmAndThenPressOk, name, email));
                this.Form.SetButtonsStates(validAnswers);
                this.Form.Run();

                var result = this.Form.Answer;
                this.Form.Answer = null;
                // Email and resend are passed on; anything else closes the window and returns
                // Cancel.
                switch (result)
                {
                    case TrueKeyUI.EMAIL:
                        {
                            return Answer.Email;
                        }
                    case TrueKeyUI.RESEND:
                        {
                            return Answer.Resend;
                        }
                }

                this.Form.Close();
                return Answer.Cancel;
            };

            return this.invokingTask.InvokeAndWait<Answer>(work);
        }
    }
}

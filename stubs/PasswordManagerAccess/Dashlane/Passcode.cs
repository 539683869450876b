// Stand-in for the PasswordManagerAccess library (Dashlane), which is not served here: a second factor code given by the user, or his choice to cancel or to have the code sent again.
namespace PasswordManagerAccess.Dashlane
{
    public class Passcode
    {
        public static readonly Passcode Cancel = new Passcode("cancel", false);

        public static readonly Passcode Resend = new Passcode("resend", false);

        public Passcode(string code, bool rememberMe)
        {
            this.Code = code;
            this.RememberMe = rememberMe;
        }

        public string Code { get; private set; }

        public bool RememberMe { get; private set; }
    }
}

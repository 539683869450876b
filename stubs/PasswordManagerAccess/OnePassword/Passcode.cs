// Stand-in for the PasswordManagerAccess library (OnePassword), which is not served here: the type that the code names.
namespace PasswordManagerAccess.OnePassword.Ui
{
    public class Passcode
    {
        public Passcode()
        {
        }

        public Passcode(string code, bool rememberMe)
        {
            this.Code = code;
            this.RememberMe = rememberMe;
        }

        public string Code { get; }

        public bool RememberMe { get; }
    }
}

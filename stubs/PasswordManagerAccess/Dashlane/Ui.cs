// Stand-in for the PasswordManagerAccess library (Dashlane), which is not served here: the user interface that the Dashlane client asks for the second factor codes.
namespace PasswordManagerAccess.Dashlane
{
    public abstract class Ui
    {
        public abstract Passcode ProvideEmailPasscode(int attempt);

        public abstract Passcode ProvideGoogleAuthPasscode(int attempt);
    }
}

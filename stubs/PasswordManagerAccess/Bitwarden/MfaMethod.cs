// Stand-in for the PasswordManagerAccess library (Bitwarden), which is not served here: the type that the code names.
namespace PasswordManagerAccess.Bitwarden.Ui
{
    public enum MfaMethod
    {
    }
}

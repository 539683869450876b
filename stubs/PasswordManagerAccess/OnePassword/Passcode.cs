// Stand-in for the PasswordManagerAccess library (OnePassword), which is not served here: the type that the code names.
namespace PasswordManagerAccess.OnePassword.Ui
{
    public class Passcode
    {
    }
}

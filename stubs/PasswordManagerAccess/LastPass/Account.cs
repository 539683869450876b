// Stand-in for the PasswordManagerAccess library (LastPass), which is not served here: the type that the code names.
namespace PasswordManagerAccess.LastPass
{
    public class Account
    {
    }
}

// Stand-in for the PasswordManagerAccess library (Common), which is not served here: the type that the code names.
namespace PasswordManagerAccess.Common
{
    public class DuoDevice
    {
    }
}

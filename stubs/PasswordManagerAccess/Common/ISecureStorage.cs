// Stand-in for the PasswordManagerAccess library: where a client keeps the values (a device id, a token) that the service gives it between sign-ins.
namespace PasswordManagerAccess.Common
{
    public interface ISecureStorage
    {
        string LoadString(string name);

        void StoreString(string name, string value);
    }
}

// Stand-in for the PasswordManagerAccess library (Zoho Vault), which is not served here: the members that the code calls.
namespace PasswordManagerAccess.ZohoVault
{
    public class Account
    {
    }
}

// Stand-in for the PasswordManagerAccess library (LastPass), which is not served here: an account (item) of the vault.
namespace PasswordManagerAccess.LastPass
{
    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }
    }
}

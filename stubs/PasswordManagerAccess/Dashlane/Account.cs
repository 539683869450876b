// Stand-in for the PasswordManagerAccess library (Dashlane), which is not served here: an account (login) kept in a Dashlane vault.
namespace PasswordManagerAccess.Dashlane
{
    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }

        public string Username { get; set; }
    }
}

// Stand-in for the PasswordManagerAccess library (Sticky Password), which is not served here: a login of an account.
namespace PasswordManagerAccess.StickyPassword
{
    public class Credentials
    {
        public Credentials(string username, string password, string description)
        {
            this.Username = username;
            this.Password = password;
            this.Description = description;
        }

        public string Description { get; }

        public string Password { get; }

        public string Username { get; }
    }
}

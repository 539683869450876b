// Stand-in for the PasswordManagerAccess library (Kaspersky Password Manager), which is not served here: a login of an account.
namespace PasswordManagerAccess.Kaspersky
{
    public class Credentials
    {
        public Credentials(string id, string name, string username, string password, string notes)
        {
            this.Id = id;
            this.Name = name;
            this.Username = username;
            this.Password = password;
            this.Notes = notes;
        }

        public string Id { get; }

        public string Name { get; }

        public string Notes { get; }

        public string Password { get; }

        public string Username { get; }
    }
}

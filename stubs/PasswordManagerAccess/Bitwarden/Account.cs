// Stand-in for the PasswordManagerAccess library (Bitwarden), which is not served here: an account (item) of the vault.
namespace PasswordManagerAccess.Bitwarden
{
    public class Account
    {
        public Account(string id, string name, string username, string password, string url, string note)
        {
            this.Id = id;
            this.Name = name;
            this.Username = username;
            this.Password = password;
            this.Url = url;
            this.Note = note;
        }

        public string Id { get; }

        public string Name { get; }

        public string Note { get; }

        public string Password { get; }

        public string Url { get; }

        public string Username { get; }
    }
}

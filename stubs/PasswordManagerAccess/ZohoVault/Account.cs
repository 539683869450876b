// Stand-in for the PasswordManagerAccess library (Zoho Vault), which is not served here: an account (secret) of the vault.
namespace PasswordManagerAccess.ZohoVault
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

// Stand-in for the PasswordManagerAccess library (Kaspersky Password Manager), which is not served here: an account (web site or application) of the vault, with its credentials.
namespace PasswordManagerAccess.Kaspersky
{
    public class Account
    {
        public Account(string id, string name, string url, Credentials[] credentials)
        {
            this.Id = id;
            this.Name = name;
            this.Url = url;
            this.Credentials = credentials ?? new Credentials[0];
        }

        public Credentials[] Credentials { get; }

        public string Id { get; }

        public string Name { get; }

        public string Url { get; }
    }
}

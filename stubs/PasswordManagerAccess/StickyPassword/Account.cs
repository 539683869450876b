// Stand-in for the PasswordManagerAccess library (Sticky Password), which is not served here: an account of the vault, with its credentials.
namespace PasswordManagerAccess.StickyPassword
{
    public class Account
    {
        public Account(long id, string name, string url, string notes, Credentials[] credentials)
        {
            this.Id = id;
            this.Name = name;
            this.Url = url;
            this.Notes = notes;
            this.Credentials = credentials ?? new Credentials[0];
        }

        public Credentials[] Credentials { get; }

        public long Id { get; }

        public string Name { get; }

        public string Notes { get; }

        public string Url { get; }
    }
}

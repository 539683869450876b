// Stand-in for the Keeper Security SDK, which is not served here: a login record of a Keeper vault.
using System.Collections.Generic;

namespace KeeperSecurity.Vault
{
    public class PasswordRecord
    {
        public List<CustomField> Custom { get; set; } = new List<CustomField>();

        public string FolderUid { get; set; }

        public string Link { get; set; }

        public string Login { get; set; }

        public string Notes { get; set; }

        public string Password { get; set; }

        public string Title { get; set; }

        public string Totp { get; set; }

        public string Uid { get; set; }
    }
}

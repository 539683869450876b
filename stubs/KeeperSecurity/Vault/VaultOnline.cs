// Stand-in for the Keeper Security SDK, which is not served here: the vault of a signed-in user, synchronized from the Keeper server.
using System.Collections.Generic;
using System.Linq;
using KeeperSecurity.Authentication;
using Newtonsoft.Json.Linq;

namespace KeeperSecurity.Vault
{
    public class VaultOnline
    {
        private FolderNode[] folders = new FolderNode[0];

        private PasswordRecord[] records = new PasswordRecord[0];

        public VaultOnline(AuthSync auth)
        {
            this.Auth = auth;
        }

        public AuthSync Auth { get; }

        public IEnumerable<FolderNode> Folders => this.folders;

        public IEnumerable<PasswordRecord> KeeperRecords => this.records;

        public FolderNode RootFolder { get; } = new FolderNode { FolderUid = string.Empty, Name = "My Vault" };

        public void SyncDown()
        {
            var answer = this.Auth.Post("/api/rest/vault/sync_down", new { });
            this.folders = (answer["folders"] as JArray ?? new JArray())
                .Select(f => new FolderNode { FolderUid = f["uid"]?.ToString(), Name = f["name"]?.ToString(), ParentUid = f["parentUid"]?.ToString() ?? string.Empty })
                .ToArray();
            this.records = (answer["records"] as JArray ?? new JArray())
                .Select(r => new PasswordRecord
                {
                    Uid = r["uid"]?.ToString(),
                    Title = r["title"]?.ToString(),
                    Login = r["login"]?.ToString(),
                    Password = r["password"]?.ToString(),
                    Link = r["link"]?.ToString(),
                    Notes = r["notes"]?.ToString(),
                    Totp = r["totp"]?.ToString(),
                    FolderUid = r["folderUid"]?.ToString(),
                    Custom = (r["custom"] as JArray ?? new JArray()).Select(c => new CustomField { Name = c["name"]?.ToString(), Value = c["value"]?.ToString() }).ToList(),
                })
                .ToArray();
        }
    }
}

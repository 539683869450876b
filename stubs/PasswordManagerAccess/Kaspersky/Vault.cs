// Stand-in for the PasswordManagerAccess library (Kaspersky Password Manager), which is not served here (the service's address: KASPERSKY_API_URL, by default the vendor's): signs in to the service at BaseUrl, opens the vault with the master password and reads its accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.Kaspersky
{
    public class Vault
    {
        private Vault(Account[] accounts)
        {
            this.Accounts = accounts;
        }

        public static string BaseUrl { get; set; } = (Environment.GetEnvironmentVariable("KASPERSKY_API_URL") ?? "https://pm.kaspersky.com").TrimEnd('/');

        public Account[] Accounts { get; }

        public static Vault Open(string username, string password, string masterPassword)
        {
            var login = JsonHttp.Post(BaseUrl + "/api/login", new { username, password });
            string token = login["token"]?.ToString();
            if (string.IsNullOrEmpty(token))
            {
                throw new BaseException(login["message"]?.ToString() ?? "The Kaspersky Password Manager sign-in failed.");
            }

            var answer = JsonHttp.Post(BaseUrl + "/api/vault", new { masterPassword }, new Dictionary<string, string> { { "Authorization", "Bearer " + token } });
            var accounts = (answer["accounts"] as JArray ?? new JArray())
                .Select(a => new Account(
                    a["id"]?.ToString(),
                    a["name"]?.ToString(),
                    a["url"]?.ToString(),
                    (a["credentials"] as JArray ?? new JArray()).Select(c => new Credentials(c["id"]?.ToString(), c["name"]?.ToString(), c["username"]?.ToString(), c["password"]?.ToString(), c["notes"]?.ToString())).ToArray()))
                .ToArray();
            return new Vault(accounts);
        }
    }
}

// Stand-in for the PasswordManagerAccess library (Sticky Password), which is not served here (the service's address: STICKYPASSWORD_API_URL, by default the vendor's): signs in to the sync service at BaseUrl and reads the accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.StickyPassword
{
    public class Vault
    {
        private Vault(Account[] accounts)
        {
            this.Accounts = accounts;
        }

        public static string BaseUrl { get; set; } = (Environment.GetEnvironmentVariable("STICKYPASSWORD_API_URL") ?? "https://spcb.stickypassword.com").TrimEnd('/');

        public Account[] Accounts { get; }

        public static Vault Open(string username, string password)
        {
            var login = JsonHttp.Post(BaseUrl + "/SPCClient/Login", new { username, password });
            string token = login["token"]?.ToString();
            if (string.IsNullOrEmpty(token))
            {
                throw new BaseException(login["message"]?.ToString() ?? "The Sticky Password sign-in failed.");
            }

            var answer = JsonHttp.Get(BaseUrl + "/SPCClient/Accounts", new Dictionary<string, string> { { "Authorization", "Bearer " + token } });
            var accounts = (answer["accounts"] as JArray ?? new JArray())
                .Select(a => new Account(
                    a["id"]?.Value<long>() ?? 0,
                    a["name"]?.ToString(),
                    a["url"]?.ToString(),
                    a["notes"]?.ToString(),
                    (a["credentials"] as JArray ?? new JArray()).Select(c => new Credentials(c["username"]?.ToString(), c["password"]?.ToString(), c["description"]?.ToString())).ToArray()))
                .ToArray();
            return new Vault(accounts);
        }
    }
}

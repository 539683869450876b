// Stand-in for the PasswordManagerAccess library (Zoho Vault), which is not served here (the service's address: ZOHOVAULT_API_URL, by default the vendor's): signs in to the vault service at BaseUrl and reads its accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.ZohoVault
{
    public class Vault
    {
        private Vault(Account[] accounts)
        {
            this.Accounts = accounts;
        }

        public static string BaseUrl { get; set; } = (Environment.GetEnvironmentVariable("ZOHOVAULT_API_URL") ?? "https://vault.zoho.com").TrimEnd('/');

        public Account[] Accounts { get; }

        public static Vault Open(string username, string password, string passphrase)
        {
            var login = JsonHttp.Post(BaseUrl + "/api/json/login", new { username, password, passphrase });
            string token = login["token"]?.ToString();
            if (string.IsNullOrEmpty(token))
            {
                throw new BaseException(login["message"]?.ToString() ?? "The Zoho Vault sign-in failed.");
            }

            var secrets = JsonHttp.Get(BaseUrl + "/api/json/secrets", new Dictionary<string, string> { { "Authorization", "Zoho-oauthtoken " + token } });
            var accounts = (secrets["secrets"] as JArray ?? new JArray())
                .Select(s => new Account(s["secretid"]?.ToString(), s["secretname"]?.ToString(), s["username"]?.ToString(), s["password"]?.ToString(), s["secreturl"]?.ToString(), s["notes"]?.ToString()))
                .ToArray();
            return new Vault(accounts);
        }
    }
}

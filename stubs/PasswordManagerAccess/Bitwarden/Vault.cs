// Stand-in for the PasswordManagerAccess library (Bitwarden), which is not served here: signs in to the Bitwarden server at the given URL and reads the login items of the vault.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.Bitwarden
{
    public class Vault
    {
        public const string DefaultBaseUrl = "https://vault.bitwarden.com";

        private Vault(Account[] accounts)
        {
            this.Accounts = accounts;
        }

        public Account[] Accounts { get; }

        public static Vault Open(string username, string password, string baseUrl)
        {
            baseUrl = string.IsNullOrWhiteSpace(baseUrl) ? DefaultBaseUrl : baseUrl.TrimEnd('/');

            var login = JsonHttp.Post(baseUrl + "/identity/connect/token", new { grant_type = "password", username, password });
            string token = login["access_token"]?.ToString();
            if (string.IsNullOrEmpty(token))
            {
                throw new BaseException(login["error_description"]?.ToString() ?? "The Bitwarden sign-in failed.");
            }

            var sync = JsonHttp.Get(baseUrl + "/api/sync", new Dictionary<string, string> { { "Authorization", "Bearer " + token } });
            var accounts = (sync["ciphers"] as JArray ?? new JArray())
                .Where(c => c["login"] is JObject)
                .Select(c => new Account(
                    c["id"]?.ToString(),
                    c["name"]?.ToString(),
                    c["login"]["username"]?.ToString(),
                    c["login"]["password"]?.ToString(),
                    (c["login"]["uris"] as JArray)?.FirstOrDefault()?["uri"]?.ToString(),
                    c["notes"]?.ToString()))
                .ToArray();
            return new Vault(accounts);
        }
    }
}

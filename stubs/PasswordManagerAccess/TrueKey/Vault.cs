// Stand-in for the PasswordManagerAccess library (True Key), which is not served here (the service's address: TRUEKEY_API_URL, by default the vendor's): signs in to the service at BaseUrl and reads the accounts of the vault.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.TrueKey
{
    public class Vault
    {
        private Vault(Account[] accounts)
        {
            this.Accounts = accounts;
        }

        public static string BaseUrl { get; set; } = (Environment.GetEnvironmentVariable("TRUEKEY_API_URL") ?? "https://truekeyapi.intelsecurity.com").TrimEnd('/');

        public Account[] Accounts { get; }

        /// <summary>
        /// Signs in as a known device: the device id and token kept in the storage are sent along, and the ones the service gives back are kept.
        /// The stand-in service asks no second factor, so the user interface is not asked anything.
        /// </summary>
        public static Vault Open(string username, string password, Ui ui, ISecureStorage storage)
        {
            var login = JsonHttp.Post(BaseUrl + "/session/auth", new { username, password, deviceId = storage?.LoadString("id"), deviceToken = storage?.LoadString("token") });
            string token = login["token"]?.ToString();
            if (string.IsNullOrEmpty(token))
            {
                throw new BaseException(login["message"]?.ToString() ?? "The True Key sign-in failed.");
            }

            if (storage != null && login["deviceId"] != null)
            {
                storage.StoreString("id", login["deviceId"].ToString());
                storage.StoreString("token", login["deviceToken"]?.ToString() ?? string.Empty);
            }

            return ReadVault(token);
        }

        public static Vault Open(string username, string password)
        {
            var login = JsonHttp.Post(BaseUrl + "/session/auth", new { username, password });
            string token = login["token"]?.ToString();
            if (string.IsNullOrEmpty(token))
            {
                throw new BaseException(login["message"]?.ToString() ?? "The True Key sign-in failed.");
            }

            return ReadVault(token);
        }

        private static Vault ReadVault(string token)
        {
            var answer = JsonHttp.Get(BaseUrl + "/data/assets", new Dictionary<string, string> { { "x-idToken", token } });
            var accounts = (answer["assets"] as JArray ?? new JArray())
                .Select(a => new Account(a["id"]?.Value<int>() ?? 0, a["name"]?.ToString(), a["login"]?.ToString(), a["password"]?.ToString(), a["url"]?.ToString(), a["note"]?.ToString()))
                .ToArray();
            return new Vault(accounts);
        }
    }
}

// Stand-in for the PasswordManagerAccess library (Dashlane), which is not served here: a Dashlane vault opened with the user's credentials and device key (UKI),
// read as JSON from the Dashlane service (DASHLANE_API_URL, by default https://api.dashlane.com/stand-in); the service answers 401 with "email" or "totp"
// when it asks for a second factor, which the Ui gives.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PasswordManagerAccess.Dashlane
{
    public class Vault
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        public Account[] Accounts { get; private set; } = new Account[0];

        public static Vault Open(string username, string password, string deviceId, Ui ui)
        {
            var baseUrl = (Environment.GetEnvironmentVariable("DASHLANE_API_URL") ?? "https://api.dashlane.com/stand-in").TrimEnd('/');
            string passcode = null;
            var remember = false;

            for (var attempt = 0; attempt < 3; attempt++)
            {
                var body = new JObject
                {
                    ["login"] = username,
                    ["password"] = password,
                    ["uki"] = deviceId,
                    ["passcode"] = passcode,
                    ["rememberMe"] = remember
                };
                var response = HttpClient.PostAsync(baseUrl + "/vault", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                if (response.IsSuccessStatusCode)
                {
                    return new Vault { Accounts = JsonConvert.DeserializeObject<List<Account>>(text).ToArray() };
                }

                if ((int)response.StatusCode != 401 || ui == null)
                {
                    break;
                }

                var code = text.Contains("totp") ? ui.ProvideGoogleAuthPasscode(attempt) : ui.ProvideEmailPasscode(attempt);
                if (code == null || code == Passcode.Cancel)
                {
                    break;
                }

                passcode = code == Passcode.Resend ? null : code.Code;
                remember = code.RememberMe;
            }

            throw new InvalidOperationException("The Dashlane vault could not be opened.");
        }
    }
}

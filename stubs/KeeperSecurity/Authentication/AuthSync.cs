// Stand-in for the Keeper Security SDK, which is not served here: signs in to the Keeper server (a master password, or an enterprise SSO domain) and keeps the session token; the server's address is KEEPER_SERVER_URL, by default Keeper's.
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace KeeperSecurity.Authentication
{
    public class AuthSync
    {
        public AuthSync(string server = null)
        {
            this.Server = (server ?? Environment.GetEnvironmentVariable("KEEPER_SERVER_URL") ?? "https://keepersecurity.com").TrimEnd('/');
        }

        public bool IsAuthenticated => !string.IsNullOrEmpty(this.SessionToken);

        public string Server { get; }

        public string SessionToken { get; private set; }

        public string Username { get; private set; }

        public void Login(string username, string password, bool alternatePassword = false)
        {
            this.Username = username;
            this.SessionToken = this.Post("/api/rest/login", new { username, password, alternatePassword })["sessionToken"]?.ToString();
            if (!this.IsAuthenticated)
            {
                throw new KeeperApiException("login_failed", "The Keeper sign-in failed.");
            }
        }

        public void LoginSso(string enterpriseDomain)
        {
            this.Username = enterpriseDomain;
            this.SessionToken = this.Post("/api/rest/sso/login", new { enterpriseDomain })["sessionToken"]?.ToString();
            if (!this.IsAuthenticated)
            {
                throw new KeeperApiException("sso_login_failed", "The Keeper enterprise sign-in failed.");
            }
        }

        internal JToken Post(string path, object body)
        {
            using (var webClient = new WebClient { Encoding = Encoding.UTF8 })
            {
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                if (this.IsAuthenticated)
                {
                    webClient.Headers[HttpRequestHeader.Authorization] = "Bearer " + this.SessionToken;
                }

                return JToken.Parse(webClient.UploadString(this.Server + path, JsonConvert.SerializeObject(body)));
            }
        }
    }
}

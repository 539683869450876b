// Stand-in for the maker's Daldevel.IdentityModel library: OpenID Connect sign-in to the Daldevel account authority (authorization code with PKCE through the
// system browser and a loopback redirect; refresh tokens), and authenticated JSON calls to the authority.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.IdentityModel
{
    public class DaldevelAuthenticationContext
    {
        private static readonly HttpClient HttpClient = new HttpClient();
        private static readonly TimeSpan SignInTime = TimeSpan.FromMinutes(5);

        public DaldevelAuthenticationContext(DaldevelLoginAuthenticationParameters parameters, bool windowless)
        {
            this.Parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            this.Windowless = windowless;
        }

        public DaldevelLoginAuthenticationParameters Parameters { get; private set; }

        public bool Windowless { get; private set; }

        private string Authority => this.Parameters.Authority.TrimEnd('/');

        public DaldevelAuthenticationResult AcquireToken(string loginHint, IDictionary<string, string> extraParameters)
        {
            if (this.Windowless)
            {
                throw new InvalidOperationException("A windowless authentication context can't sign in interactively.");
            }

            var verifier = RandomBase64Url(32);
            string challenge;
            using (var sha = SHA256.Create())
            {
                challenge = Base64Url(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier)));
            }

            var state = RandomBase64Url(16);
            var redirectUri = $"http://127.0.0.1:{GetFreePort()}/";
            var query = new Dictionary<string, string>
            {
                { "client_id", this.Parameters.ClientId },
                { "response_type", "code" },
                { "scope", this.Parameters.Scope },
                { "redirect_uri", redirectUri },
                { "state", state },
                { "code_challenge", challenge },
                { "code_challenge_method", "S256" }
            };
            if (!string.IsNullOrEmpty(loginHint))
            {
                query["login_hint"] = loginHint;
            }

            foreach (var parameter in extraParameters ?? new Dictionary<string, string>())
            {
                query[parameter.Key] = parameter.Value;
            }

            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(redirectUri);
                listener.Start();
                var browser = Process.Start(new ProcessStartInfo("xdg-open", $"\"{this.Authority}/connect/authorize?{ToQueryString(query)}\"") { UseShellExecute = false });

                // The browser (xdg-open: the desktop's, or the command that BROWSER names) brings the authority's answer back to the
                // redirect address; when no browser could be opened, or none answers within the sign-in time, the sign-in is given up.
                var waiting = listener.GetContextAsync();
                var deadline = DateTime.UtcNow + SignInTime;
                while (!waiting.Wait(100))
                {
                    if ((browser.HasExited && browser.ExitCode != 0 && !waiting.Wait(1000)) || DateTime.UtcNow > deadline)
                    {
                        return null;
                    }
                }

                var context = waiting.Result;
                var code = context.Request.QueryString["code"];
                var returnedState = context.Request.QueryString["state"];
                var page = Encoding.UTF8.GetBytes("<html><body>You can close this window.</body></html>");
                context.Response.ContentType = "text/html";
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();

                if (string.IsNullOrEmpty(code) || returnedState != state)
                {
                    return null;
                }

                return this.RequestToken(new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" },
                    { "client_id", this.Parameters.ClientId },
                    { "code", code },
                    { "redirect_uri", redirectUri },
                    { "code_verifier", verifier }
                });
            }
        }

        public DaldevelAuthenticationResult AcquireTokenByRefreshToken(string refreshToken)
        {
            return this.RequestToken(new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", this.Parameters.ClientId },
                { "refresh_token", refreshToken }
            });
        }

        public void Put(string path, string bearerToken, object body)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, this.Authority + "/" + path.TrimStart('/'))
            {
                Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
            HttpClient.SendAsync(request).GetAwaiter().GetResult().EnsureSuccessStatusCode();
        }

        private DaldevelAuthenticationResult RequestToken(Dictionary<string, string> form)
        {
            var response = HttpClient.PostAsync(this.Authority + "/connect/token", new FormUrlEncodedContent(form)).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var json = JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            return new DaldevelAuthenticationResult
            {
                AccessToken = (string)json["access_token"],
                IdToken = (string)json["id_token"],
                RefreshToken = (string)json["refresh_token"],
                Values = json.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None))
            };
        }

        private static int GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string RandomBase64Url(int length)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            return Base64Url(bytes);
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static string ToQueryString(Dictionary<string, string> values)
        {
            return string.Join("&", values.Select(v => Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(v.Value ?? string.Empty)));
        }
    }
}

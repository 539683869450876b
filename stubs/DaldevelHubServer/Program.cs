// Stand-in for the maker's Hub server and Daldevel account sign-in service (neither can be had), one small program for both:
// listens on 127.0.0.1 only and keeps its data in a JSON file. It answers the calls that the program makes: the OpenID Connect
// authorization code sign-in with PKCE (the authorize endpoint answers at once, redirecting to the client's loopback address
// with a code for the account named by login_hint), the token endpoint (the account's private key encrypted for the public key
// that the client sent), the account's encryption context, and the Hub's pre-login (the Hub key encrypted for the account),
// login, users, vaults and entries (kept as the client sends them: their data encrypted with the Hub key).
// The encryption is the client's own (stubs/Daldevel.Cryptography, linked in).
// Start: mono stubs/DaldevelHubServer/bin/Release/net48/DaldevelHubServer.exe <port, 0 for a free one> <data file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DaldevelHubServer
{
    public static class Program
    {
        private static readonly Dictionary<string, JObject> Codes = new Dictionary<string, JObject>();
        private static readonly Dictionary<string, string> AccessTokens = new Dictionary<string, string>();
        private static string dataFile;
        private static JObject data;

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DaldevelHubServer.exe <port> <data file>");
                return 2;
            }

            var port = int.Parse(args[0]);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            dataFile = args[1];
            data = File.Exists(dataFile) ? JObject.Parse(File.ReadAllText(dataFile)) : CreateData();
            Save();

            var listener = new HttpListener();
            var prefix = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix);
            Console.Out.Flush();

            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Answer(context, 500, new JObject { ["error"] = e.Message });
                }
            }
        }

        #region Data
        // A new Hub: a Hub key, two users each with an account key pair and the Hub key encrypted for it, a shared vault.
        private static JObject CreateData()
        {
            var hubKey = Managed.GenerateKey(32);
            var users = new JArray(CreateUser("Hub Admin", "admin@hub.test", true, hubKey), CreateUser("Jane Doe", "jdoe@hub.test", false, hubKey));
            var vaultId = Guid.NewGuid().ToString();
            return new JObject
            {
                ["systemId"] = Guid.NewGuid().ToString(),
                ["users"] = users,
                ["vaults"] = new JArray(new JObject { ["Id"] = vaultId, ["Name"] = "Default vault", ["Description"] = "Shared vault", ["Type"] = 0, ["State"] = 1, ["Version"] = 2 }),
                ["entries"] = new JObject { [vaultId] = new JObject() },
                ["ticks"] = new JObject { [vaultId] = 1 },
                ["refreshTokens"] = new JObject(),
                ["recentEntries"] = new JObject(),
                ["openEntries"] = new JObject()
            };
        }

        private static JObject CreateUser(string name, string email, bool administrator, byte[] hubKey)
        {
            var keyPair = Managed.GenerateKeyPair();
            var now = DateTime.UtcNow;
            return new JObject
            {
                ["Id"] = Guid.NewGuid().ToString(),
                ["Name"] = name,
                ["Email"] = email,
                ["IsAdministrator"] = administrator,
                ["CanAccessOffline"] = false,
                ["IsEnabled"] = true,
                ["VaultId"] = Guid.NewGuid().ToString(),
                ["Audit"] = new JObject { ["CreatedDate"] = now, ["ModifiedDate"] = now },
                ["PublicKey"] = keyPair.PublicKey.EncodeToBase64String(),
                ["PrivateKey"] = keyPair.PrivateKey.EncodeToBase64String(),
                ["EncryptedHubKey"] = Managed.EncryptAsymmetric(hubKey, keyPair.PublicKey).EncodeToBase64String(),
                ["DeviceKeys"] = new JObject()
            };
        }

        private static void Save()
        {
            File.WriteAllText(dataFile, data.ToString());
        }

        private static JObject PublicUser(JObject user)
        {
            var result = new JObject();
            foreach (var name in new[] { "Id", "Name", "Email", "IsAdministrator", "CanAccessOffline", "IsEnabled", "Audit" })
            {
                result[name] = user[name];
            }

            return result;
        }

        private static JObject FindUser(string id) => data["users"].Cast<JObject>().FirstOrDefault(u => (string)u["Id"] == id);

        private static void Touch(string vaultId)
        {
            data["ticks"][vaultId] = (long)data["ticks"][vaultId] + 1;
        }
        #endregion

        #region Requests
        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/');
            var parts = path.Split('/');
            var method = request.HttpMethod;
            Console.WriteLine($"{method} {request.Url.PathAndQuery}");

            if (path == "connect/authorize" && method == "GET")
            {
                Authorize(context);
                return;
            }

            if (path == "connect/token" && method == "POST")
            {
                Token(context);
                return;
            }

            if (path == "api/v1/server-configuration" && method == "GET")
            {
                Answer(context, 200, new JObject { ["ForceTwoFactorUnlocking"] = false, ["IsLoginViaOrganizationEnabled"] = false });
                return;
            }

            var authorization = request.Headers["Authorization"] ?? string.Empty;
            var token = authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null;
            var user = token != null && AccessTokens.TryGetValue(token, out var userId) ? FindUser(userId) : null;
            if (user == null)
            {
                Answer(context, 401, new JObject { ["error"] = "unauthorized" });
                return;
            }

            var body = request.HasEntityBody ? new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd() : null;
            var answer = Api(method, parts, body, user, request);
            if (answer == null)
            {
                Answer(context, 404, new JObject { ["error"] = "not found: " + method + " " + path });
                return;
            }

            Save();
            Answer(context, 200, answer);
        }

        private static JToken Api(string method, string[] parts, string body, JObject user, HttpListenerRequest request)
        {
            var route = string.Join("/", parts.Skip(2).Select((p, i) => Guid.TryParse(p, out _) || int.TryParse(p, out _) ? "{}" : p));
            var userId = (string)user["Id"];
            switch (method + " " + route)
            {
                case "GET account/encryption-context":
                    var deviceKeyId = request.QueryString["deviceKeyId"];
                    return new JObject
                    {
                        ["DeviceEncryptedPrivateKey"] = deviceKeyId == null ? null : user["DeviceKeys"][deviceKeyId],
                        ["PublicKey"] = ((string)user["PublicKey"]).DecodeFromBase64().EncodeToBase64UrlString()
                    };
                case "PUT account/encryption-context":
                    var context = JObject.Parse(body);
                    user["DeviceKeys"][(string)context["DeviceKeyId"]] = context["DeviceEncryptedPrivateKey"];
                    return new JObject();
                case "POST authentication/pre-login":
                    return new JObject { ["AuthenticatedUser"] = Me(user), ["EncryptedHubKey"] = user["EncryptedHubKey"] };
                case "POST authentication/login":
                    return new JObject();
                case "GET users/me":
                    return Me(user);
                case "GET users":
                    return new JArray(data["users"].Cast<JObject>().Select(PublicUser));
                case "GET users/history":
                    return new JArray(data["users"].Select(u => new JObject { ["Id"] = u["Id"], ["Name"] = u["Name"], ["Email"] = u["Email"] }));
                case "GET groups":
                case "GET entry-templates":
                case "GET password-templates":
                    return new JArray();
                case "GET system-settings":
                    return new JObject { ["Id"] = data["systemId"], ["AllowUserVault"] = false, ["PasswordTemplateEnforcement"] = 0 };
                case "GET transaction-states":
                    return new JObject
                    {
                        ["System"] = new JObject { ["Id"] = data["systemId"], ["Tick"] = data["ticks"].Values().Sum(t => (long)t) },
                        ["Vaults"] = new JObject(((JObject)data["ticks"]).Properties().Select(p => new JProperty(p.Name, new JObject { ["Id"] = p.Name, ["Tick"] = p.Value })))
                    };
                case "GET users/{}/recent-entries":
                    return data["recentEntries"][parts[3]] ?? new JArray();
                case "PUT users/{}/recent-entries":
                    var recent = (JArray)(data["recentEntries"][parts[3]] ?? (data["recentEntries"][parts[3]] = new JArray()));
                    recent.Add(JObject.Parse(body));
                    return new JObject();
                case "DELETE users/{}/recent-entries":
                    ((JObject)data["recentEntries"]).Remove(parts[3]);
                    return new JObject();
                case "GET users/{}/entry-overrides":
                    return new JArray();
                case "GET open-entries":
                    return new JArray(((JObject)data["openEntries"]).Properties().Select(p => p.Value));
                case "PUT open-entries/{}":
                    var opened = JObject.Parse(body);
                    opened["Audit"] = new JObject { ["CreatedBy"] = userId, ["CreatedDate"] = DateTime.UtcNow, ["ModifiedBy"] = userId, ["ModifiedDate"] = DateTime.UtcNow };
                    data["openEntries"][parts[3]] = opened;
                    return new JObject();
                case "DELETE open-entries/{}":
                    ((JObject)data["openEntries"]).Remove(parts[3]);
                    return new JObject();
                case "GET vaults":
                    return data["vaults"];
                case "GET vaults/{}":
                    return data["vaults"].FirstOrDefault(v => (string)v["Id"] == parts[3]);
            }

            var vaultId = parts.Length > 3 ? parts[3] : null;
            var entries = vaultId == null ? null : (JObject)data["entries"][vaultId];
            if (entries == null)
            {
                return null;
            }

            var entryId = parts.Length > 5 ? parts[5] : null;
            var entry = entryId == null ? null : (JObject)entries[entryId];
            switch (method + " " + route)
            {
                case "GET vaults/{}/logs":
                    return Logs(vaultId);
                case "GET vaults/{}/entries/{}/logs":
                    return new JArray(Logs(vaultId).Where(l => (string)l["EntryId"] == entryId));
                case "GET vaults/{}/open-entries":
                    return new JArray(((JObject)data["openEntries"]).Properties().Select(p => p.Value).Where(o => (string)o["VaultId"] == vaultId));
                case "GET vaults/{}/entries/{}/open-entries":
                    return new JArray(((JObject)data["openEntries"]).Properties().Select(p => p.Value).Where(o => (string)o["EntryId"] == entryId));
                case "GET vaults/{}/entries":
                case "GET vaults/{}/offline-entries":
                    return new JArray(entries.Properties().Select(p => p.Value));
                case "PUT vaults/{}/entries/{}":
                    var saved = JObject.Parse(body);
                    var now = DateTime.UtcNow;
                    saved["Id"] = entryId;
                    saved["Audit"] = entry == null
                        ? new JObject { ["CreatedBy"] = userId, ["CreatedDate"] = now, ["ModifiedBy"] = userId, ["ModifiedDate"] = now }
                        : new JObject { ["CreatedBy"] = entry["Audit"]["CreatedBy"], ["CreatedDate"] = entry["Audit"]["CreatedDate"], ["ModifiedBy"] = userId, ["ModifiedDate"] = now };
                    foreach (var key in new[] { "SensitiveKey", "PasswordKey" })
                    {
                        if (string.IsNullOrEmpty((string)saved["Metadata"][key]))
                        {
                            saved["Metadata"][key] = entry?["Metadata"]?[key];
                        }
                    }

                    saved["Metadata"]["Version"] = entry == null ? 1 : (int)entry["Metadata"]["Version"] + 1;
                    AddLog(vaultId, entryId, userId, entry == null ? "Entry {0} created" : "Entry {0} modified", (string)saved["Metadata"]["Name"]);
                    entries[entryId] = saved;
                    Touch(vaultId);
                    return saved;
                case "DELETE vaults/{}/entries/{}":
                    if (entry == null)
                    {
                        return null;
                    }

                    AddLog(vaultId, entryId, userId, "Entry {0} deleted", (string)entry["Metadata"]["Name"]);
                    entries.Remove(entryId);
                    Touch(vaultId);
                    return new JObject();
                case "GET vaults/{}/entries/{}/password":
                    return entry == null ? null : new JObject { ["PasswordKey"] = entry["Metadata"]["PasswordKey"] };
                case "GET vaults/{}/entries/{}/sensitive":
                    return entry == null ? null : new JObject { ["SensitiveKey"] = entry["Metadata"]["SensitiveKey"] };
            }

            return null;
        }

        private static JArray Logs(string vaultId)
        {
            var logs = (JObject)(data["logs"] ?? (data["logs"] = new JObject()));
            return (JArray)(logs[vaultId] ?? (logs[vaultId] = new JArray()));
        }

        private static void AddLog(string vaultId, string entryId, string userId, string message, string argument)
        {
            Logs(vaultId).Add(new JObject
            {
                ["Id"] = Guid.NewGuid().ToString(),
                ["EntryId"] = entryId,
                ["UserId"] = userId,
                ["DateTime"] = DateTime.UtcNow,
                ["Message"] = message,
                ["Arguments"] = new JArray(argument)
            });
        }

        private static JObject Me(JObject user)
        {
            var me = PublicUser(user);
            me["VaultId"] = user["VaultId"];
            me["SystemPermission"] = new JObject { ["ManageEntryTemplates"] = user["IsAdministrator"], ["ManagePasswordTemplates"] = user["IsAdministrator"] };
            return me;
        }
        #endregion

        #region Sign-in
        // Answers at once: the account named by login_hint (its e-mail or name; the first one when no hint) signs in.
        private static void Authorize(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var redirectUri = query["redirect_uri"];
            if (string.IsNullOrEmpty(redirectUri) || !redirectUri.StartsWith("http://127.0.0.1:"))
            {
                Answer(context, 400, new JObject { ["error"] = "invalid_request" });
                return;
            }

            var hint = query["login_hint"];
            var user = data["users"].Cast<JObject>().FirstOrDefault(u => string.IsNullOrEmpty(hint) ||
                string.Equals(hint, (string)u["Email"], StringComparison.OrdinalIgnoreCase) || string.Equals(hint, (string)u["Name"], StringComparison.OrdinalIgnoreCase));
            string location;
            if (user == null)
            {
                location = $"{redirectUri}?error=access_denied&state={Uri.EscapeDataString(query["state"] ?? string.Empty)}";
            }
            else
            {
                var code = Random();
                Codes[code] = new JObject
                {
                    ["user"] = user["Id"],
                    ["redirect_uri"] = redirectUri,
                    ["code_challenge"] = query["code_challenge"],
                    ["public_key"] = query["public_key"]
                };
                location = $"{redirectUri}?code={code}&state={Uri.EscapeDataString(query["state"] ?? string.Empty)}";
            }

            context.Response.StatusCode = 302;
            context.Response.RedirectLocation = location;
            context.Response.Close();
        }

        private static void Token(HttpListenerContext context)
        {
            var form = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd().Split('&').Where(p => p.Contains("="))
                .ToDictionary(p => Uri.UnescapeDataString(p.Substring(0, p.IndexOf('=')).Replace('+', ' ')), p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1).Replace('+', ' ')));
            form.TryGetValue("grant_type", out var grantType);
            JObject user = null;
            string privateKey = null;
            if (grantType == "authorization_code" && form.TryGetValue("code", out var code) && Codes.TryGetValue(code, out var grant))
            {
                Codes.Remove(code);
                string challenge;
                using (var sha = SHA256.Create())
                {
                    challenge = sha.ComputeHash(Encoding.ASCII.GetBytes(form.TryGetValue("code_verifier", out var verifier) ? verifier : string.Empty)).EncodeToBase64UrlString();
                }

                if (challenge == (string)grant["code_challenge"] && form.TryGetValue("redirect_uri", out var redirectUri) && redirectUri == (string)grant["redirect_uri"])
                {
                    user = FindUser((string)grant["user"]);
                    var publicKey = (string)grant["public_key"];
                    if (user != null && !string.IsNullOrEmpty(publicKey))
                    {
                        privateKey = Managed.EncryptAsymmetric(((string)user["PrivateKey"]).DecodeFromBase64(), publicKey.DecodeFromBase64Url()).EncodeToBase64UrlString();
                    }
                }
            }
            else if (grantType == "refresh_token" && form.TryGetValue("refresh_token", out var refreshToken) && data["refreshTokens"][refreshToken] != null)
            {
                user = FindUser((string)data["refreshTokens"][refreshToken]);
                ((JObject)data["refreshTokens"]).Remove(refreshToken);
            }

            if (user == null)
            {
                Answer(context, 400, new JObject { ["error"] = "invalid_grant" });
                return;
            }

            var accessToken = Random();
            var newRefreshToken = Random();
            AccessTokens[accessToken] = (string)user["Id"];
            data["refreshTokens"][newRefreshToken] = user["Id"];
            Save();
            var answer = new JObject
            {
                ["access_token"] = accessToken,
                ["refresh_token"] = newRefreshToken,
                ["id_token"] = Random(),
                ["token_type"] = "Bearer",
                ["expires_in"] = 3600
            };
            if (privateKey != null)
            {
                answer["private_key"] = privateKey;
            }

            Answer(context, 200, answer);
        }

        private static string Random() => Managed.GenerateKey(24).EncodeToBase64UrlString();
        #endregion

        private static void Answer(HttpListenerContext context, int status, JToken body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}

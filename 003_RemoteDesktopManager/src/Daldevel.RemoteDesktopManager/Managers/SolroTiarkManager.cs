using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The REST client of the Solro Tiark vault web access: signs in and out, lists the safes, reads accounts and their passwords, and opens PSM sessions.
    /// The legacy versions (before 9.10) answer on the WebServices paths, the others on the API paths.
    /// </summary>
    public static class SolroTiarkManager
    {
        #region Fields
        private static readonly HttpClient HttpClient = new HttpClient();
        #endregion

        #region Methods
        public static SolroTiarkApiVersion GetAPIVersion(CredentialsConnection connection)
        {
            if (connection == null)
            {
                return SolroTiarkApiVersion.Unknown;
            }

            return connection.SolroTiarkApiVersion == SolroTiarkApiVersion.Automatic ? SolroTiarkApiVersion.Default : connection.SolroTiarkApiVersion;
        }

        public static SolroTiarkAccountV10 GetAccount(string url, string virtualDirectory, string token, string accountID, SolroTiarkDomainSearchMethod domainSearchMethod, SolroTiarkDomainField domainField, string domainCustomField)
        {
            var json = JObject.Parse(Send(HttpMethod.Get, BuildUrl(url, virtualDirectory, $"API/Accounts/{Uri.EscapeDataString(accountID)}"), token, null));
            var properties = json["platformAccountProperties"] as JObject;
            var remoteMachines = json["remoteMachinesAccess"] as JObject;

            string domain = null;
            if (domainSearchMethod == SolroTiarkDomainSearchMethod.SelectField)
            {
                domain = domainField == SolroTiarkDomainField.CustomizeProperty
                    ? (string)properties?[domainCustomField ?? string.Empty]
                    : (string)json["address"];
            }
            else
            {
                domain = (string)properties?["LogonDomain"];
            }

            return new SolroTiarkAccountV10
            {
                ID = (string)json["id"],
                Name = (string)json["name"],
                Username = (string)json["userName"],
                Address = (string)json["address"],
                Domain = domain,
                RemoteMachines = ((string)remoteMachines?["remoteMachines"] ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries),
                AccessRestrictedToRemoteMachines = (bool?)remoteMachines?["accessRestrictedToRemoteMachines"] ?? false
            };
        }

        public static string GetAccountPassword(string url, string virtualDirectory, string token, string accountID, string reason, string ticketingSystem, int ticketID, string machine)
        {
            var body = new JObject
            {
                ["reason"] = reason ?? string.Empty,
                ["TicketingSystemName"] = ticketingSystem ?? string.Empty,
                ["TicketId"] = ticketID == 0 ? string.Empty : ticketID.ToString(),
                ["Machine"] = machine ?? string.Empty
            };

            return JsonConvert.DeserializeObject<string>(Send(HttpMethod.Post, BuildUrl(url, virtualDirectory, $"API/Accounts/{Uri.EscapeDataString(accountID)}/Password/Retrieve"), token, body));
        }

        /// <summary>
        /// A page of the accounts of a safe (of every safe when none is given), from the given offset.
        /// </summary>
        public static List<SolroTiarkAccountV10> GetAccounts(string url, string virtualDirectory, string token, string safeName, int offset = 0)
        {
            string query = string.Format("API/Accounts?offset={0}", offset);

            if (!string.IsNullOrEmpty(safeName))
            {
                query += "&filter=" + Uri.EscapeDataString("safeName eq " + safeName);
            }

            var json = JObject.Parse(Send(HttpMethod.Get, BuildUrl(url, virtualDirectory, query), token, null));
            var accounts = json["value"] as JArray ?? new JArray();

            return accounts.Select(a => new SolroTiarkAccountV10
            {
                ID = (string)a["id"],
                Name = (string)a["name"],
                Username = (string)a["userName"],
                Address = (string)a["address"],
                PlatformID = (string)a["platformId"],
                SafeName = (string)a["safeName"]
            }).ToList();
        }

        /// <summary>
        /// A page of the safes whose name holds the search text, with the number of safes that match.
        /// </summary>
        public static (SolroTiarkSafe[] safes, int? totalCount) GetSafes(string url, string virtualDirectory, string token, int limit, int offset, string search = "")
        {
            string query = string.Format("API/Safes?limit={0}&offset={1}", limit, offset);

            if (!string.IsNullOrEmpty(search))
            {
                query += "&search=" + Uri.EscapeDataString(search);
            }

            var json = JObject.Parse(Send(HttpMethod.Get, BuildUrl(url, virtualDirectory, query), token, null));
            var safes = (json["value"] ?? json["Safes"]) as JArray ?? new JArray();

            return (safes.Select(s => new SolroTiarkSafe { SafeName = (string)(s["safeName"] ?? s["SafeName"]) }).ToArray(), (int?)json["count"] ?? safes.Count);
        }

        public static SolroTiarkSafe[] GetAllSafes(string url, string virtualDirectory, string token)
        {
            var json = JObject.Parse(Send(HttpMethod.Get, BuildUrl(url, virtualDirectory, "API/Safes"), token, null));
            var safes = (json["value"] ?? json["Safes"]) as JArray ?? new JArray();

            return safes.Select(s => new SolroTiarkSafe { SafeName = (string)(s["safeName"] ?? s["SafeName"]) }).ToArray();
        }

        public static string Login(string url, string virtualDirectory, SolroTiarkApiVersion version, SolroTiarkAuthenticationMode authenticationMode, string userName, string password)
        {
            try
            {
                if (IsLegacy(version))
                {
                    var legacy = JObject.Parse(Send(HttpMethod.Post, BuildUrl(url, virtualDirectory, "WebServices/auth/Cyberark/CyberArkAuthenticationService.svc/Logon"), null, new JObject { ["username"] = userName, ["password"] = password }));
                    return (string)legacy["CyberArkLogonResult"];
                }

                var body = new JObject { ["username"] = userName, ["password"] = password };
                return JsonConvert.DeserializeObject<string>(Send(HttpMethod.Post, BuildUrl(url, virtualDirectory, $"API/auth/{authenticationMode}/Logon"), null, body));
            }
            catch (HttpRequestException e)
            {
                LogManager.LogSilentError(e);
                return null;
            }
        }

        public static void Logoff(string url, string virtualDirectory, SolroTiarkApiVersion version, string token)
        {
            try
            {
                Send(HttpMethod.Post, BuildUrl(url, virtualDirectory, IsLegacy(version) ? "WebServices/auth/Cyberark/CyberArkAuthenticationService.svc/Logoff" : "API/auth/Logoff"), token, new JObject());
            }
            catch (HttpRequestException e)
            {
                LogManager.LogSilentError(e);
            }
        }

        public static string PSMConnect(string url, string virtualDirectory, string token, string accountID, SolroTiarkPSMConnectParameters parameters)
        {
            try
            {
                return Send(HttpMethod.Post, BuildUrl(url, virtualDirectory, $"API/Accounts/{Uri.EscapeDataString(accountID)}/PSMConnect"), token, JObject.FromObject(parameters));
            }
            catch (HttpRequestException e)
            {
                LogManager.LogSilentError(e);
                return null;
            }
        }

        private static string BuildUrl(string url, string virtualDirectory, string path)
        {
            url = (url ?? string.Empty).TrimEnd('/');
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                url = "https://" + url;
            }

            return $"{url}/{(virtualDirectory ?? string.Empty).Trim('/')}/{path}";
        }

        private static bool IsLegacy(SolroTiarkApiVersion version)
        {
            return version == SolroTiarkApiVersion.Legacy || version == SolroTiarkApiVersion.Version91;
        }

        private static string Send(HttpMethod method, string url, string token, JObject body)
        {
            var request = new HttpRequestMessage(method, url);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.TryAddWithoutValidation("Authorization", token);
            }

            if (body != null)
            {
                request.Content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
            }

            var response = HttpClient.SendAsync(request).GetAwaiter().GetResult();
            var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {text}");
            }

            return text;
        }
        #endregion
    }
}

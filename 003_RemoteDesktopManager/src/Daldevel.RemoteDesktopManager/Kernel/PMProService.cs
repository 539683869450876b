using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Reads the accounts of a Password Manager Pro server through its REST API (restapi/json/v1), with an authentication token.
    /// </summary>
    public static class PMProService
    {
        #region Methods
        /// <summary>
        /// The account name of the credential entry: in Password Manager Pro, the account is named by its login.
        /// </summary>
        public static string GetAccountName(CredentialsConnection credentials)
        {
            return credentials?.PMProAccountName;
        }

        /// <summary>
        /// The password of the account of the credential entry, read from the server.
        /// </summary>
        public static string GetPassword(CredentialsConnection credentials)
        {
            if (credentials == null || string.IsNullOrEmpty(credentials.PMProResourceID) || string.IsNullOrEmpty(credentials.PMProAccountID))
            {
                return null;
            }

            JObject answer = Get(credentials, "resources/" + credentials.PMProResourceID + "/accounts/" + credentials.PMProAccountID + "/password");
            return answer?["operation"]?["Details"]?["PASSWORD"]?.ToString();
        }

        /// <summary>
        /// The accounts of the resource on the server at <paramref name="url"/> (port included): ID and name of each.
        /// </summary>
        public static KeyValuePair<string, string>[] GetAccounts(string url, string resourceID, string authToken)
        {
            JObject answer = Get(url, authToken, "resources/" + resourceID + "/accounts");
            JArray accounts = answer?["operation"]?["Details"]?["ACCOUNT LIST"] as JArray ?? new JArray();
            return accounts.Select(a => new KeyValuePair<string, string>(a["ACCOUNT ID"]?.ToString(), a["ACCOUNT NAME"]?.ToString())).ToArray();
        }

        /// <summary>
        /// The resources that the token may read on the server at <paramref name="url"/> (port included): ID and name of each.
        /// </summary>
        public static KeyValuePair<string, string>[] GetResources(string url, string authToken)
        {
            JObject answer = Get(url, authToken, "resources");
            JArray resources = answer?["operation"]?["Details"] as JArray ?? new JArray();
            return resources.Select(r => new KeyValuePair<string, string>(r["RESOURCE ID"]?.ToString(), r["RESOURCE NAME"]?.ToString())).ToArray();
        }

        /// <summary>
        /// The token kept in the entry itself, or null when it holds none.
        /// </summary>
        public static string ResolveLocalToken(string token)
        {
            return string.IsNullOrEmpty(token) ? null : token;
        }

        private static JObject Get(string url, string authToken, string path)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            using (WebClient webClient = new WebClient { Encoding = Encoding.UTF8 })
            {
                webClient.Headers["AUTHTOKEN"] = authToken;
                string answer = webClient.DownloadString(url.TrimEnd('/') + "/restapi/json/v1/" + path);
                return JObject.Parse(answer);
            }
        }

        private static JObject Get(CredentialsConnection credentials, string path)
        {
            if (string.IsNullOrEmpty(credentials.PMProWebUrl))
            {
                return null;
            }

            var uriBuilder = new UriBuilder(credentials.PMProWebUrl);
            if (credentials.PMProPort > 0)
            {
                uriBuilder.Port = (int)credentials.PMProPort;
            }

            using (WebClient webClient = new WebClient { Encoding = Encoding.UTF8 })
            {
                webClient.Headers["AUTHTOKEN"] = credentials.PMProAuthToken;
                string answer = webClient.DownloadString(uriBuilder.Uri.ToString().TrimEnd('/') + "/restapi/json/v1/" + path);
                return JObject.Parse(answer);
            }
        }
        #endregion
    }
}

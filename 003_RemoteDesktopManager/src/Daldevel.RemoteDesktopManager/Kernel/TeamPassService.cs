using System;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Reads items from a TeamPass server through its API (api/index.php), with an API key.
    /// </summary>
    public static class TeamPassService
    {
        #region Methods
        /// <summary>
        /// The login and password of the TeamPass item <paramref name="itemID"/>: one row per item found, login in column 0 and password in column 1.
        /// </summary>
        public static string[,] GetItem(string host, string apiKey, string itemID)
        {
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(itemID))
            {
                throw new ArgumentException(Properties.MsgResources.CredentialNotFound);
            }

            string url = host.TrimEnd('/') + "/api/index.php/read/items/" + Uri.EscapeDataString(itemID) + "?apikey=" + Uri.EscapeDataString(apiKey ?? string.Empty);
            string answer;
            using (WebClient webClient = new WebClient { Encoding = Encoding.UTF8 })
            {
                answer = webClient.DownloadString(url);
            }

            JToken json = JToken.Parse(answer);
            JArray items = json as JArray ?? new JArray(json);
            if (items.Count == 0 || items[0]["err"] != null)
            {
                throw new InvalidOperationException(items.Count == 0 ? Properties.MsgResources.CredentialNotFound : items[0]["err"].ToString());
            }

            var result = new string[items.Count, 2];
            for (int i = 0; i < items.Count; i++)
            {
                result[i, 0] = items[i]["login"]?.ToString();
                result[i, 1] = items[i]["pw"]?.ToString();
            }

            return result;
        }
        #endregion
    }
}

// Stand-in for the TeamPassManagement library: reads the folders of a user and the items of a folder from a TeamPass server through its API (api/index.php), with an API key.
using System;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace TeamPassManagement
{
    public static class TeamPassHelper
    {
        public static string ApiKey { get; set; }

        public static string Uri { get; set; }

        public static TeamPassFolder[] GetFolders(string username)
        {
            return Read("read/userfolders/" + System.Uri.EscapeDataString(username ?? string.Empty))
                .Select(f => new TeamPassFolder { ID = f["id"]?.ToString(), Title = f["title"]?.ToString() })
                .ToArray();
        }

        public static TeamPassItem[] GetItemsInFolder(string folderID)
        {
            return Read("read/folder/" + System.Uri.EscapeDataString(folderID ?? string.Empty))
                .Select(i => new TeamPassItem { ID = i["id"]?.ToString(), Label = i["label"]?.ToString() ?? string.Empty, Login = i["login"]?.ToString(), Password = i["pw"]?.ToString() })
                .ToArray();
        }

        /// <summary>
        /// The answer of the API, or none when no server is set or it can't be read: the select window that calls it lists what it gets.
        /// </summary>
        private static JToken[] Read(string path)
        {
            if (string.IsNullOrEmpty(Uri))
            {
                return new JToken[0];
            }

            string url = Uri.TrimEnd('/') + "/api/index.php/" + path + "?apikey=" + System.Uri.EscapeDataString(ApiKey ?? string.Empty);
            string answer;
            try
            {
                using (var webClient = new WebClient { Encoding = Encoding.UTF8 })
                {
                    answer = webClient.DownloadString(url);
                }
            }
            catch (WebException exception)
            {
                Console.Error.WriteLine("TeamPass: " + exception.Message);
                return new JToken[0];
            }

            JToken json = JToken.Parse(answer);
            JArray items = json as JArray ?? new JArray(json);
            if (items.Count > 0 && items[0]["err"] != null)
            {
                Console.Error.WriteLine("TeamPass: " + items[0]["err"]);
                return new JToken[0];
            }

            return items.ToArray();
        }
    }
}

// Stand-in for the PasswordManagerAccess library (Common): the JSON requests over HTTPS that its vault readers make.
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PasswordManagerAccess.Common
{
    internal static class JsonHttp
    {
        public static JToken Get(string url, IDictionary<string, string> headers = null)
        {
            using (WebClient webClient = CreateClient(headers))
            {
                return JToken.Parse(webClient.DownloadString(url));
            }
        }

        public static JToken Post(string url, object body, IDictionary<string, string> headers = null)
        {
            using (WebClient webClient = CreateClient(headers))
            {
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JToken.Parse(webClient.UploadString(url, JsonConvert.SerializeObject(body)));
            }
        }

        private static WebClient CreateClient(IDictionary<string, string> headers)
        {
            var webClient = new WebClient { Encoding = Encoding.UTF8 };
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    webClient.Headers[header.Key] = header.Value;
                }
            }

            return webClient;
        }
    }
}

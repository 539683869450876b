// Stand-in for the maker's Daldevel.Hub Lucid client library: the Daldevel account (Lucid) REST client, JSON over HttpClient.
using System;
using System.Net.Http;
using Newtonsoft.Json;

namespace Daldevel.Hub.Lucid.Clients
{
    public class LucidClient
    {
        private readonly string baseUrl;
        private readonly HttpClient httpClient;

        public LucidClient(string baseUrl, HttpClient httpClient)
        {
            this.baseUrl = (baseUrl ?? string.Empty).TrimEnd('/');
            this.httpClient = httpClient;
        }

        public EncryptionContext ApiV1AccountEncryptionContext(string deviceKeyId)
        {
            var url = this.baseUrl + "/api/v1/account/encryption-context";
            if (!string.IsNullOrEmpty(deviceKeyId))
            {
                url += "?deviceKeyId=" + Uri.EscapeDataString(deviceKeyId);
            }

            var response = this.httpClient.GetAsync(url).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            var json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            return JsonConvert.DeserializeObject<EncryptionContext>(json);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Text;
using Daldevel.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PassMan.Client.ServiceModels;

namespace PassMan.Client
{
    /// <summary>
    /// A client of the REST API (version 4) of a Pleasant Password Server: signs in with OAuth2 (user name, password and,
    /// when the server asks, a second factor), then reads folders, credentials and passwords.
    /// </summary>
    public class PassManClient
    {
        #region Fields
        /// <summary>
        /// The access tokens handed out, by token end point and user name, so that a token goes only to the server and user it came from.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> accessTokens = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        private readonly SecureString password;

        private readonly string serviceEndPoint;

        private readonly string tokenEndPoint;

        private readonly Func<bool> untrustedCertificateQuery;

        private readonly string userName;
        #endregion

        #region Constructors
        public PassManClient(string tokenEndPoint, string serviceEndPoint, string userName, SecureString password, Func<bool> untrustedCertificateQuery)
        {
            this.tokenEndPoint = tokenEndPoint;
            this.serviceEndPoint = serviceEndPoint.TrimEnd('/');
            this.userName = userName;
            this.password = password;
            this.untrustedCertificateQuery = untrustedCertificateQuery;
        }
        #endregion

        #region Properties
        public string TwoFactorProvider { get; private set; }

        public string TwoFactorToken { get; set; }

        private string TokenKey => this.tokenEndPoint + "|" + this.userName;
        #endregion

        #region Methods
        public static void ClearToken()
        {
            accessTokens.Clear();
        }

        public SCredential GetCredential(Guid id)
        {
            return this.Get<SCredential>("credentials/" + id);
        }

        public SCredentialGroup GetCredentialGroup(Guid id)
        {
            return this.Get<SCredentialGroup>("folders/" + id);
        }

        public string GetCredentialPassword(Guid id)
        {
            return this.Get<string>("credentials/" + id + "/password");
        }

        public SCredentialGroup GetDatabaseHierarchy()
        {
            return this.Get<SCredentialGroup>("folders");
        }

        public Guid GetRootCredentialGroupId()
        {
            return this.Get<Guid>("folders/root");
        }

        public IList<SCredential> GetUserFavourites()
        {
            return this.Get<List<SCredential>>("credentials/favourites");
        }

        private HttpWebRequest CreateRequest(string url, string method)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => errors == SslPolicyErrors.None || (this.untrustedCertificateQuery?.Invoke() ?? false);
            return request;
        }

        private T Get<T>(string path)
        {
            string token = this.GetAccessToken();
            var request = this.CreateRequest(this.serviceEndPoint + "/" + path, "GET");
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            request.Accept = "application/json";

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return JsonConvert.DeserializeObject<T>(ReadContent(response));
                }
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
            {
                ClearToken();
                throw new PassManAuthException(ReadError(ex));
            }
        }

        private string GetAccessToken()
        {
            if (accessTokens.TryGetValue(this.TokenKey, out string accessToken) && !string.IsNullOrEmpty(accessToken))
            {
                return accessToken;
            }

            var request = this.CreateRequest(this.tokenEndPoint, "POST");
            request.ContentType = "application/x-www-form-urlencoded";
            if (!string.IsNullOrEmpty(this.TwoFactorProvider) && !string.IsNullOrEmpty(this.TwoFactorToken))
            {
                request.Headers["X-Pleasant-OTP-Provider"] = this.TwoFactorProvider;
                request.Headers["X-Pleasant-OTP"] = this.TwoFactorToken;
            }

            string body = "grant_type=password&username=" + Uri.EscapeDataString(this.userName ?? string.Empty) + "&password=" + Uri.EscapeDataString(StringUtils.FromSecureString(this.password) ?? string.Empty);
            byte[] data = Encoding.UTF8.GetBytes(body);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    accessToken = JObject.Parse(ReadContent(response))["access_token"]?.ToString();
                    accessTokens[this.TokenKey] = accessToken;
                    return accessToken;
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                if (string.Equals(response.Headers["X-Pleasant-OTP"], "required", StringComparison.OrdinalIgnoreCase))
                {
                    this.TwoFactorProvider = response.Headers["X-Pleasant-OTP-Provider"];
                    throw new PassManTwoFactorException(this.TwoFactorProvider);
                }

                throw new PassManAuthException(ReadError(ex));
            }
        }

        private static string ReadContent(WebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string ReadError(WebException ex)
        {
            if (ex.Response == null)
            {
                return ex.Message;
            }

            string content = ReadContent(ex.Response);
            try
            {
                var json = JObject.Parse(content);
                return json["error_description"]?.ToString() ?? json["Message"]?.ToString() ?? ex.Message;
            }
            catch (JsonException)
            {
                return string.IsNullOrEmpty(content) ? ex.Message : content;
            }
        }
        #endregion
    }
}

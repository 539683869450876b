using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// The web API of a Remote Desktop Manager Server, as a signed-in data source calls it.
    /// </summary>
    public class RDMSWebApiClient
    {
        #region Constructors
        public RDMSWebApiClient(string serverUrl)
        {
            this.ServerUrl = (serverUrl ?? string.Empty).TrimEnd('/');
        }
        #endregion

        #region Properties
        /// <summary>
        /// The client certificate (from the personal store of the user) that the requests show the server; none when empty.
        /// </summary>
        public string ClientCertificateThumbprint { get; set; }

        public string ServerUrl { get; }

        public string Token { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The credential entries of the repository <paramref name="repositoryID"/>.
        /// </summary>
        public Models.SOLROTIA.EntrySummary[] GetCredentialEntries(Guid repositoryID)
        {
            return this.Post<Models.SOLROTIA.EntrySummary[]>("api/repository/" + repositoryID + "/credentials", new { });
        }

        /// <summary>
        /// The repositories (vaults) that the signed-in user may open.
        /// </summary>
        public RepositoryEntity[] GetRepositories()
        {
            return this.Post<RepositoryEntity[]>("api/repositories", new { });
        }

        public TwoFactorEntity GetUserTwoFactorEntity(Guid userID, TwoFactorAuthenticationType authenticationType)
        {
            return this.Post<TwoFactorEntity>("api/security/user/" + userID + "/twofactor", new { AuthenticationType = authenticationType });
        }

        /// <summary>
        /// Asks the server to send the signed-in user a new two factor validation code (by email or text message).
        /// </summary>
        public bool SendValidationCode()
        {
            try
            {
                return this.Post<bool>("api/security/send2facode", new { });
            }
            catch (WebException)
            {
                return false;
            }
        }

        public bool Validate2fa(TwoFactorInfo twoFactorInfo)
        {
            try
            {
                return this.Post<bool>("api/security/validate2fa", twoFactorInfo);
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// The user name, domain and password of the credential entry <paramref name="entryID"/> of the repository <paramref name="repositoryID"/>.
        /// </summary>
        public global::RemoteDesktopManager.AddOn.CredentialInfo GetCredentialEntryDetails(string repositoryID, Guid entryID)
        {
            return this.Post<global::RemoteDesktopManager.AddOn.CredentialInfo>("api/connection/" + entryID + "/credentials", new { RepositoryID = repositoryID });
        }

        /// <summary>
        /// The privileged account (PAM) that the server checks out for the entry <paramref name="entryID"/>.
        /// </summary>
        public global::RemoteDesktopManager.AddOn.CredentialInfo GetPamCredentials(Guid entryID)
        {
            return this.Post<global::RemoteDesktopManager.AddOn.CredentialInfo>("api/pam/connection/" + entryID + "/credentials", new { });
        }

        /// <summary>
        /// The privileged-account checkouts of the server that are active or wait for an approval.
        /// </summary>
        public Daldevel.Server.Pam.Dto.PamCheckout[] GetActivePendingPamCheckouts()
        {
            return this.Post<Daldevel.Server.Pam.Dto.PamCheckout[]>("api/pam/checkouts/active-pending", new { });
        }

        /// <summary>
        /// Whether the server lets its users sign in with Azure AD.
        /// </summary>
        public bool IsAzureADAuthenticationEnabled()
        {
            return this.Post<bool>("api/authentication/azuread", new { });
        }

        /// <summary>
        /// Signs in with a user name and a password and keeps the token that the server gives.
        /// </summary>
        public bool Login(string userName, string password)
        {
            this.Token = this.Post<string>("api/login", new { UserName = userName, Password = password });
            return !string.IsNullOrEmpty(this.Token);
        }

        private T Post<T>(string path, object body)
        {
            using (WebClient webClient = new CertificateWebClient(this.ClientCertificateThumbprint) { Encoding = Encoding.UTF8 })
            {
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                if (!string.IsNullOrEmpty(this.Token))
                {
                    webClient.Headers[HttpRequestHeader.Authorization] = "Bearer " + this.Token;
                }

                string answer = webClient.UploadString(this.ServerUrl + "/" + path, JsonConvert.SerializeObject(body));
                return JsonConvert.DeserializeObject<T>(answer);
            }
        }
        #endregion

        #region Nested types
        private class CertificateWebClient : WebClient
        {
            private readonly string thumbprint;

            public CertificateWebClient(string thumbprint)
            {
                this.thumbprint = thumbprint;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                Managers.ProxyManager.ApplyProxy(request);
                if (request is HttpWebRequest httpRequest && !string.IsNullOrEmpty(this.thumbprint))
                {
                    var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                    try
                    {
                        store.Open(OpenFlags.ReadOnly);
                        httpRequest.ClientCertificates.AddRange(store.Certificates.Find(X509FindType.FindByThumbprint, this.thumbprint, false));
                    }
                    finally
                    {
                        store.Close();
                    }
                }

                return request;
            }
        }
        #endregion
    }
}

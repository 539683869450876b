// Stand-in for the Secret Server Windows-authentication web-service proxy (SSWinAuthWebService, SOAP): the calls that the reader makes, posted to Url with Credentials.
using System;
using System.Net;
using Daldevel.RemoteDesktopManager.SecretServerWebServices;

namespace Daldevel.RemoteDesktopManager.SSWinAuthWebService101
{
    public class SSWinAuthWebService : IDisposable
    {
        #region Properties
        public ICredentials Credentials { get; set; }

        public string Url { get; set; }
        #endregion

        #region Methods
        public void Dispose()
        {
        }

        public GetSecretResult GetSecretLegacy(int secretId)
        {
            return this.Invoke<GetSecretResult>("GetSecretLegacy", ("secretId", secretId));
        }

        public SearchFolderResult SearchFolders(string folderName)
        {
            return this.Invoke<SearchFolderResult>("SearchFolders", ("folderName", folderName));
        }

        public SearchSecretsResult SearchSecrets(string searchTerm, bool includeDeleted, bool includeRestricted)
        {
            return this.Invoke<SearchSecretsResult>("SearchSecrets", ("searchTerm", searchTerm), ("includeDeleted", includeDeleted), ("includeRestricted", includeRestricted));
        }

        public SearchSecretsResult SearchSecretsByFolder(string searchTerm, int folderId, bool includeSubFolders, bool includeDeleted, bool includeRestricted)
        {
            return this.Invoke<SearchSecretsResult>("SearchSecretsByFolder", ("searchTerm", searchTerm), ("folderId", folderId), ("includeSubFolders", includeSubFolders), ("includeDeleted", includeDeleted), ("includeRestricted", includeRestricted));
        }

        public SearchSecretsResult SearchSecretsLegacy(string searchTerm)
        {
            return this.Invoke<SearchSecretsResult>("SearchSecretsLegacy", ("searchTerm", searchTerm));
        }

        public WebServiceResult ValidateTwoFactor(string securityCode)
        {
            return this.Invoke<WebServiceResult>("ValidateTwoFactor", ("securityCode", securityCode));
        }

        private T Invoke<T>(string method, params (string Name, object Value)[] parameters) where T : class
        {
            return SoapInvoker.Invoke<T>(this.Url, this.Credentials, method, parameters);
        }
        #endregion
    }
}

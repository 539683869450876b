// Stand-in for the Secret Server web-service proxy (SSWebService, SOAP): the calls that the readers make, posted to Url.
using System;
using Daldevel.RemoteDesktopManager.SecretServerWebServices;

namespace Daldevel.RemoteDesktopManager.SSWebService101
{
    public class SSWebService : IDisposable
    {
        #region Properties
        public string Url { get; set; }
        #endregion

        #region Methods
        public AuthenticateResult Authenticate(string username, string password, string organization, string domain)
        {
            return this.Invoke<AuthenticateResult>("Authenticate", ("username", username), ("password", password), ("organization", organization), ("domain", domain));
        }

        public AuthenticateResult AuthenticateRADIUS(string username, string password, string organization, string domain, string radiusPassword)
        {
            return this.Invoke<AuthenticateResult>("AuthenticateRADIUS", ("username", username), ("password", password), ("organization", organization), ("domain", domain), ("radiusPassword", radiusPassword));
        }

        public CheckInResult CheckIn(string token, int secretId)
        {
            return this.Invoke<CheckInResult>("CheckIn", ("token", token), ("secretId", secretId));
        }

        public void Dispose()
        {
        }

        public FileDownloadResult DownloadFileAttachmentByItemId(string token, int secretId, int secretItemId)
        {
            return this.Invoke<FileDownloadResult>("DownloadFileAttachmentByItemId", ("token", token), ("secretId", secretId), ("secretItemId", secretItemId));
        }

        public GetCheckOutStatusResult GetCheckOutStatus(string token, int secretId)
        {
            return this.Invoke<GetCheckOutStatusResult>("GetCheckOutStatus", ("token", token), ("secretId", secretId));
        }

        public GetSecretResult GetSecret(string token, int secretId, bool loadSettingsAndPermissions, CodeResponse[] codeResponses)
        {
            return this.Invoke<GetSecretResult>("GetSecret", ("token", token), ("secretId", secretId), ("loadSettingsAndPermissions", loadSettingsAndPermissions), ("codeResponses", codeResponses));
        }

        public GetSecretResult GetSecretLegacy(string token, int secretId)
        {
            return this.Invoke<GetSecretResult>("GetSecretLegacy", ("token", token), ("secretId", secretId));
        }

        public TokenIsValidResult GetTokenIsValid(string token)
        {
            return this.Invoke<TokenIsValidResult>("GetTokenIsValid", ("token", token));
        }

        public SearchFolderResult SearchFolders(string token, string folderName)
        {
            return this.Invoke<SearchFolderResult>("SearchFolders", ("token", token), ("folderName", folderName));
        }

        public SearchSecretsResult SearchSecrets(string token, string searchTerm, bool includeDeleted, bool includeRestricted)
        {
            return this.Invoke<SearchSecretsResult>("SearchSecrets", ("token", token), ("searchTerm", searchTerm), ("includeDeleted", includeDeleted), ("includeRestricted", includeRestricted));
        }

        public SearchSecretsResult SearchSecretsByFolder(string token, string searchTerm, int folderId, bool includeSubFolders, bool includeDeleted, bool includeRestricted)
        {
            return this.Invoke<SearchSecretsResult>("SearchSecretsByFolder", ("token", token), ("searchTerm", searchTerm), ("folderId", folderId), ("includeSubFolders", includeSubFolders), ("includeDeleted", includeDeleted), ("includeRestricted", includeRestricted));
        }

        public UserInfoResult WhoAmI(string token)
        {
            return this.Invoke<UserInfoResult>("WhoAmI", ("token", token));
        }

        private T Invoke<T>(string method, params (string Name, object Value)[] parameters) where T : class
        {
            return SoapInvoker.Invoke<T>(this.Url, null, method, parameters);
        }
        #endregion
    }
}

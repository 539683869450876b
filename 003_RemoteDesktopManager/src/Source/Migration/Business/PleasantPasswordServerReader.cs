/*
 * Reads credentials, folders, favourites and the folder tree from a Pleasant Password Server
 * through a lazily created PassManClient. Settings come either from the given
 * CredentialsConnection or from the user's account settings, chosen separately for the host (URL,
 * port) and for the login (user name, password). Missing account settings open a settings dialog
 * first. Each public call shows a wait cursor and gets the cached client. On a two-factor
 * exception it retries once through a matching 2FA method after SetTwoFactor supplies a token.
 * Failures are logged and kept in LastError, and authentication errors are also shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Security;
using PassMan.Client;
using PassMan.Client.ServiceModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PleasantPasswordServerReader : IDisposable
    {
        /// <summary>
        /// Source of settings whenever HostSource or HostCredentialSource is not MyAccountSetting;
        /// it is also passed to the account-settings dialog.
        /// </summary>
        private readonly CredentialsConnection connection;
        /// <summary>
        /// Created on the first successful GetClient and reused for every later call on this
        /// instance, including the 2FA retries. A two-factor token set on it therefore stays for
        /// later requests.
        /// </summary>
        private PassManClient passmanclient;

        public PleasantPasswordServerReader(CredentialsConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Reset to null at the start of every GetClient call and set only when a call throws.
        /// After a null or false result it holds that call's exception. It stays null when the
        /// failure was a declined settings dialog or a declined two-factor step.
        /// </summary>
        public Exception LastError { get; private set; }

        /// <summary>
        /// Exposes BaseUri to callers. Any exception while building it, such as a URL that
        /// UriBuilder cannot parse, is logged and turned into null.
        /// </summary>
        public Uri Uri
        {
            get
            {
                try
                {
                    return BaseUri;
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Builds the server root from WebUrl and Port. Returns null when the account-settings
        /// check is declined or no URL is set.
        /// </summary>
        private Uri BaseUri
        {
            get
            {
                // The check can open a settings dialog, so reading Uri or either endpoint may
                // prompt the user.
                if (!CheckForMyAccountSettings())
                {
                    return null;
                }
                if (string.IsNullOrEmpty(WebUrl))
                {
                    return null;
                }

                UriBuilder uriBuilder = new UriBuilder(WebUrl);
                // Port is stored as a decimal, so the cast drops any fraction. The value replaces
                // any port written in WebUrl.
                uriBuilder.Port = (int)Port;
                
                // if not scheme is provided default to https
                if (!string.IsNullOrEmpty(WebUrl) && !WebUrl.StartsWith("http"))
                {
                    uriBuilder.Scheme = "https";
                }

                return uriBuilder.Uri;
            }
        }


        /// <summary>
        /// Password and UserName follow HostCredentialSource, while Port and WebUrl follow
        /// HostSource. The login can therefore come from the user's settings while the server comes
        /// from the connection, or the other way round.
        /// </summary>
        private string Password
        {
            get
            {
                if (connection.HostCredentialSource == CredentialHostResolvingSource.MyAccountSetting)
                {
                    return Kernel.DataSourceService.UserSettings.PleasantPasswordServerPassword;
                }

                return connection.PleasantPasswordServerPassword;
            }
        }

        private decimal Port
        {
            get
            {
                if (connection.HostSource == CredentialHostResolvingSource.MyAccountSetting)
                {
                    return Kernel.DataSourceService.UserSettings.PleasantPasswordServerPort;
                }

                return connection.PleasantPasswordServerPort;
            }
        }

        /// <summary>
        /// Resolved against BaseUri with standard relative-URI rules. A base ending in "/" gets
        /// "api/v4/rest" appended, while a base path without a trailing slash has its last segment
        /// replaced.
        /// </summary>
        private string ServiceEndPoint
        {
            get { return new Uri(BaseUri, "api/v4/rest").ToString(); }
        }

        /// <summary>
        /// Resolved the same way as ServiceEndPoint; both are read only when the client is created.
        /// </summary>
        private string TokenEndPoint
        {
            get { return new Uri(BaseUri, "OAuth2/Token").ToString(); }
        }

        private string UserName
        {
            get
            {
                if (connection.HostCredentialSource == CredentialHostResolvingSource.MyAccountSetting)
                {
                    return Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName;
                }
                return connection.PleasantPasswordServerUserName;
            }
        }
        private string WebUrl
        {
            get
            {
                if (connection.HostSource == CredentialHostResolvingSource.MyAccountSetting)
                {
                    return Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl;
                }

                return connection.PleasantPasswordServerWebUrl;
            }
        }

        /// <summary>
        /// Does nothing; the cached client is left as it is.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Fetches one credential by its id, which must be a GUID string. A non-GUID id makes new
        /// Guid throw FormatException, which lands in the catch, sets LastError and returns null.
        /// </summary>
        public SCredential GetCredential(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            // The wait cursor is held for the whole call, including any 2FA retry started from the
            // catch block.
            using (new Daldevel.RemoteDesktopManager.AddOn.Controls.WaitCursor())
            {
                try
                {
                    var client = GetClient();
                    if (client == null)
                    {
                        return null;
                    }
                    return client.GetCredential(new Guid(id));
                }
                catch (Exception ex)
                {
                    // A two-factor exception is not recorded. Instead the request is retried once
                    // through GetCredential2FA, which reuses the cached client after a token is
                    // set.
                    if (ex is PassManTwoFactorException)
                    {
                        return GetCredential2FA(id);
                    }

                    LastError = ex;
                  
                    LogManager.LogSilentError(ex);

                    // Only authentication failures are shown to the user; all other errors are
                    // only logged.
                    if (ex is PassManAuthException)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Same flow as GetCredential, but it returns only the password of the credential.
        /// </summary>
        public string GetCredentialPassword(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            using (new Daldevel.RemoteDesktopManager.AddOn.Controls.WaitCursor())
            {
                try
                {
                    var client = GetClient();
                    if (client == null)
                    {
                        return null;
                    }
                    return client.GetCredentialPassword(new Guid(id));
                }
                catch (Exception ex)
                {
                    if (ex is PassManTwoFactorException)
                    {
                        return GetCredentialPassword2FA(id);
                    }


                    LastError = ex;
                    LogManager.LogSilentError(ex);

                    if (ex is PassManAuthException)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the whole folder tree. Unlike the id-based calls, errors here are logged at
        /// debug level.
        /// </summary>
        public SCredentialGroup GetDatabaseHierarchy()
        {
            using (new Daldevel.RemoteDesktopManager.AddOn.Controls.WaitCursor())
            {
                try
                {
                    var client = GetClient();
                    if (client == null)
                    {
                        return null;
                    }
                    return client.GetDatabaseHierarchy();
                }
                catch (Exception ex)
                {
                    if (ex is PassManTwoFactorException)
                    {
                        return GetDatabaseHierarchy2FA();
                    }

                    LastError = ex;
                    LogManager.LogDebug(ex);

                    if (ex is PassManAuthException)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// Returns one folder (credential group) by GUID string, with the same empty-id and error
        /// handling as GetCredential.
        /// </summary>
        public SCredentialGroup GetFolder(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            using (new Daldevel.RemoteDesktopManager.AddOn.Controls.WaitCursor())
            {
                try
                {
                    var client = GetClient();
                    if (client == null)
                    {
                        return null;
                    }
                    return client.GetCredentialGroup(new Guid(id));
                }
                catch (Exception ex)
                { 
                    if (ex is PassManTwoFactorException)
                    {
                        return GetFolder2FA(id);
                    }

                    LastError = ex;
                    LogManager.LogSilentError(ex);

                    if (ex is PassManAuthException)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }


                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the user's favourite credentials. Errors are logged at debug level, as in
        /// GetDatabaseHierarchy.
        /// </summary>
        public IList<SCredential> GetUserFavourites()
        {
            using (new Daldevel.RemoteDesktopManager.AddOn.Controls.WaitCursor())
            {
                try
                {
                    var client = GetClient();
                    if (client == null)
                    {
                        return null;
                    }
                    return client.GetUserFavourites();
                }
                catch (Exception ex)
                {
                    if (ex is PassManTwoFactorException)
                    {
                        return GetUserFavourites2FA();
                    }


                    LastError = ex;
                    LogManager.LogDebug(ex);

                    if (ex is PassManAuthException)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }


                    return null;
                }
            }
        }

        /// <summary>
        /// Tests the settings by asking the server for the root folder id. True means the client
        /// was built and that request did not throw.
        /// </summary>
        public bool Validate()
        {
            using (new Daldevel.RemoteDesktopManager.AddOn.Controls.WaitCursor())
            {
                try
                {
                    PassManClient client = GetClient();
                    if (client == null)
                    {
                        return false;
                    }
                    // The returned id is discarded; only the success of the round trip counts.
                    client.GetRootCredentialGroupId();
                    return true;
                }
                catch (Exception ex)
                {

                    if (ex is PassManTwoFactorException)
                    {
                        return Validate2FA();
                    }


                    LastError = ex;
                    LogManager.LogSilentError(ex);
                    if (ex is PassManAuthException)
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    }

                    return false;
                }
            }
        }

        /// <summary>
        /// Opens the account-settings dialog when a part taken from the user's settings is still
        /// empty: the user name for the login, or the web URL for the host. Returns the dialog's
        /// result in that case, and true otherwise.
        /// </summary>
        private bool CheckForMyAccountSettings()
        {
            if ((connection.HostCredentialSource == CredentialHostResolvingSource.MyAccountSetting && string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.PleasantPasswordServerUserName)) ||
                (connection.HostSource == CredentialHostResolvingSource.MyAccountSetting && string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.PleasantPasswordServerWebUrl)))
            {
                return Kernel.UIService.ShowPleasantPasswordServerMyAccountSettings(connection);
            }

            return true;
        }

        /// <summary>
        /// Builds the client once per reader. The key from WebUrl and UserName is compared with the
        /// shared PleasantPasswordManager.CurrentKey. When another server or user was used last,
        /// the static PassManClient.ClearToken is called first, so a token from that session is not
        /// reused.
        /// </summary>
        private PassManClient GetClient()
        {
            // Reset before anything else, so LastError reflects only the current call.
            LastError = null;
            if (!CheckForMyAccountSettings())
            {
                return null;
            }

            // Returned before the key check, so later changes to the settings do not affect a
            // reader that already has a client.
            if (passmanclient != null)
            {
                return passmanclient;
            }

            var key = PleasantPasswordManager.GenerateDictionaryKey(WebUrl, UserName);

            if (PleasantPasswordManager.CurrentKey != key)
            {
                PassManClient.ClearToken();
            }
            PleasantPasswordManager.CurrentKey = key;
            // TokenEndPoint and ServiceEndPoint evaluate BaseUri here, and the password is
            // converted to a SecureString for the client.
            passmanclient = new PassManClient(TokenEndPoint, ServiceEndPoint, UserName, Password.ToSecureString(), UntrustedCertificateQuery);

            return passmanclient;
        }

        #region With2FA

        /// <summary>
        /// Second attempt after a PassManTwoFactorException: it ensures a two-factor token, then
        /// repeats the request. Any exception here, including another two-factor exception, is
        /// recorded and yields null, so there is no further retry.
        /// </summary>
        private SCredential GetCredential2FA(string id)
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    return null;
                }

                if (!SetTwoFactor(client))
                {
                    return null;
                }

                return client.GetCredential(new Guid(id));
            }
            catch (Exception ex)
            {
                LastError = ex;
                LogManager.LogSilentError(ex);

                if (ex is PassManAuthException)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }

                return null;
            }

        }
        /// <summary>
        /// Two-factor retry for GetCredentialPassword, following the same pattern as
        /// GetCredential2FA.
        /// </summary>
        private string GetCredentialPassword2FA(string id)
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    return null;
                }

                if (!SetTwoFactor(client))
                {
                    return null;
                }

                return client.GetCredentialPassword(new Guid(id));
            }
            catch (Exception ex)
            {
                LastError = ex;
                LogManager.LogSilentError(ex);

                if (ex is PassManAuthException)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// Two-factor retry for GetDatabaseHierarchy. Unlike the first attempt, errors here are
        /// logged with LogSilentError.
        /// </summary>
        private SCredentialGroup GetDatabaseHierarchy2FA()
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    return null;
                }

                if (!SetTwoFactor(client))
                {
                    return null;
                }

                return client.GetDatabaseHierarchy();
            }
            catch (Exception ex)
            {
                LastError = ex;
                LogManager.LogSilentError(ex);

                if (ex is PassManAuthException)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }

                return null;
            }
        }
        

        /// <summary>
        /// Two-factor retry for GetFolder, following the same pattern as GetCredential2FA.
        /// </summary>
        private SCredentialGroup GetFolder2FA(string id)
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    return null;
                }

                if (!SetTwoFactor(client))
                {
                    return null;
                }

                return client.GetCredentialGroup(new Guid(id));
            }
            catch (Exception ex)
            {
                LastError = ex;
                LogManager.LogSilentError(ex);

                if (ex is PassManAuthException)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// Two-factor retry for GetUserFavourites. Errors here are logged with LogSilentError
        /// rather than at debug level.
        /// </summary>
        private IList<SCredential> GetUserFavourites2FA()
        {
            try
            {
                var client = GetClient();
                if (client == null)
                {
                    return null;
                }

                if (!SetTwoFactor(client))
                {
                    return null;
                }

                return client.GetUserFavourites();
            }
            catch (Exception ex)
            {
                LastError = ex;
                LogManager.LogSilentError(ex);

                if (ex is PassManAuthException)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// Returns true without prompting when the client already carries a non-blank two-factor
        /// token. Otherwise PleasantPasswordManager.SetTwoFactor obtains one for this URL and user,
        /// and its result decides whether the retry goes ahead.
        /// </summary>
        private bool SetTwoFactor(PassManClient passManClient)
        {
            if (passManClient == null)
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(passManClient.TwoFactorToken))
            {
                return true;
            }

            return PleasantPasswordManager.SetTwoFactor(passManClient, WebUrl, UserName);
        }

        #endregion

        #region Event

        /// <summary>
        /// Callback passed to PassManClient when it is created; it answers false every time it is
        /// called.
        /// </summary>
        private bool UntrustedCertificateQuery()
        {
            return false;
        }

        /// <summary>
        /// Two-factor retry for Validate. It returns false when no token could be set, and
        /// LastError stays null in that case.
        /// </summary>
        private bool Validate2FA()
        {
            try
            {
                PassManClient client = GetClient();
                if (client == null)
                {
                    return false;
                }
                if (SetTwoFactor(client))
                {
                    client.GetRootCredentialGroupId();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LastError = ex;
                LogManager.LogSilentError(ex);

                if (ex is PassManAuthException)
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }

                return false;
            }
        }
        #endregion
    }
}

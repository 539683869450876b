/*
 * Signs a hub data source in and out and manages its tokens. Login tries three ways in turn: an
 * application password when running under PowerShell, then a stored device key, then an
 * interactive web authentication. The interactive path sends a fresh public key and passes the
 * returned private key to DaldevelHubDataSourceManager.Connect. A cancelled or failed step throws
 * UserCancelConnectionException. The bearer token from the interactive path is kept for
 * ReEncryptWithDeviceKey, and the refresh token is stored in LucidManager under the user name.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HubWebAuthentication
    {

        readonly HubConnectionDataSource dataSource;

        public HubWebAuthentication(HubConnectionDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        public string BearerToken { get; set; }

        public string RefreshToken => LucidManager.GetRefreshToken(dataSource.UserName);

        public void Login(ServerConfiguration serverConfiguration)
        {
            // An existing session makes Login do nothing.
            if (dataSource.IsLogged)
            {
                return;
            }

            if (PowerShellManager.IsPowerShell && !string.IsNullOrEmpty(dataSource.ScriptingApplicationPassword))
            {
                // The scripting password is stored Base64-encoded and is decoded just before use.
                var decodedPassword = Cryptography.Utils.DecodeFromBase64(dataSource.ScriptingApplicationPassword);
                if (!DaldevelHubDataSourceManager.ConnectWithApplicationPassword(this.dataSource, this.dataSource.ScriptingTenantID, decodedPassword))
                {
                    throw new UserCancelConnectionException();
                }
                return;
            }

            // The login parameters depend on whether the hub host contains .daldevel.app. The
            // context is built before the device-key attempt but is only used if that attempt
            // fails.
            var authenticationContext = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContext(CloudManager.GetLoginParameters(dataSource.HubHost.Contains(".daldevel.app"))));

            if (DaldevelHubDataSourceManager.ConnectFromDeviceKey(dataSource))
            {
                return;
            }

            // A new key pair is made for each interactive login. The public half travels
            // Base64Url-encoded in the request, and the private half is later passed to Connect
            // along with the user's returned private key.
            var key = Cryptography.Managed.GenerateKeyPair();
            var publicKey = Cryptography.Utils.EncodeToBase64UrlString(key.PublicKey);

            var parameters = new Dictionary<string, string>
            {
                { "public_key", publicKey },
                { "acr_values", "0" }
            };

            // Forced two-factor unlocking adds mfa=prompt. An organization ID is sent only when
            // organization login is enabled and the ID is non-empty.
            if (serverConfiguration.ForceTwoFactorUnlocking)
            {
                parameters.Add("mfa", "prompt");
            }

            if (serverConfiguration.IsLoginViaOrganizationEnabled && !string.IsNullOrEmpty(serverConfiguration.OrganizationId))
            {
                parameters.Add("org_id", serverConfiguration.OrganizationId);
            }

            var user = authenticationContext.Authenticate(dataSource.UserName, true, parameters);

            if (user == null)
            {
                throw new UserCancelConnectionException();
            }

            // The access token is kept as the bearer token, which ReEncryptWithDeviceKey sends
            // later.
            BearerToken = user.AccessToken;

            if (!DaldevelHubDataSourceManager.Connect(dataSource, user.PrivateKeyBase64Url, key.PrivateKey))
            {
                throw new UserCancelConnectionException();
            }
        }

        public void ReEncryptWithDeviceKey(byte[] privateKey)
        {
            var authenticationContext = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContext(null));
            authenticationContext.ReEncryptWithDeviceKey(privateKey, this.BearerToken);
        }

        public void Logoff()
        {
            DaldevelHubDataSourceManager.Disconnect(dataSource.ID);
        }

        public void RefreshBearerTokenWithoutBrowserWindow()
        {
            var authenticationContext = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContextWindowless(null));
            var refreshToken = RefreshToken;
            var (accessToken, newRefreshToken) = authenticationContext.RefreshTokenWithoutAuthenticationContext(refreshToken);
            // If the refresh returns an empty access or refresh token, the stored tokens are left
            // as they were.
            if (string.IsNullOrEmpty(newRefreshToken) || string.IsNullOrEmpty(accessToken))
            {
                return;
            }

            BearerToken = newRefreshToken;
            LucidManager.RemoveRefreshToken(dataSource.UserName);
            LucidManager.AddRefreshToken(dataSource.UserName, accessToken);
        }
    }
}

/*
 * Holds the bearer token for one hub host and username. It obtains the token in one of two ways.
 * Login authenticates the user interactively and connects to the hub with a freshly generated key
 * pair. RefreshBearerTokenWithoutBrowserWindow exchanges the stored refresh token for a new bearer
 * and refresh token pair without a window. The refresh token is kept in LucidManager under the
 * username, not in this object.
 */
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubCredentialWebAuthentication
    {
        private readonly string host;
        private readonly string username;

        public HubCredentialWebAuthentication(string host, string username)
        {
            if (!host.ToLowerInvariant().StartsWith("http"))
            {
                host = $"https://{host}";
            }

            this.host = host;
            this.username = username;
        }

        public string BearerToken { get; set; }

        public bool IsLogged { get; private set; }

        public string RefreshToken
        {
            get
            {
                return LucidManager.GetRefreshToken(username);
            }
        }

        /// <summary>
        /// Returns the hub bearer token but does not store it in BearerToken; that is left to the
        /// caller.
        /// </summary>
        public string Login()
        {
            try
            {
                var webAuthentication = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContext());

                var keypair = Managed.GenerateKeyPair();
                // The public half goes to the authentication step below as the public_key
                // parameter. The private half is passed to Connect together with the user's
                // private key.
                var b64PublicKey = keypair.PublicKey.EncodeToBase64UrlString();

                var parameters = new Dictionary<string, string>
                {
                    { "public_key", b64PublicKey }
                };

                var user = webAuthentication.Authenticate(
                    username, 
                    true, 
                    parameters);

                // A null user means authentication did not complete, and it is reported as a
                // cancellation.
                if (user == null)
                {
                    throw new UserCancelConnectionException();
                }

                var hubConnectResult = DaldevelHubCredentialManager.Connect(this, host, username, user.PrivateKeyBase64Url, keypair.PrivateKey);

                if (hubConnectResult.success)
                {
                    IsLogged = true;
                    return hubConnectResult.bearerToken;
                }

                throw new UserCancelConnectionException();
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e, true);

                IsLogged = false;
                throw new UserCancelConnectionException();
            }
        }

        public void RefreshBearerTokenWithoutBrowserWindow()
        {
            var webAuthentication = new WebAuthentication.WebAuthentication(CloudManager.CreateAuthenticationContextWindowless());
            var refreshToken = RefreshToken;
            var (b2CRefreshToken, b2CBearerToken) = webAuthentication.RefreshTokenWithoutAuthenticationContext(refreshToken);
            // If either token comes back empty, the method returns without changing BearerToken or
            // the stored refresh token, so the old values stay in use.
            if (string.IsNullOrEmpty(b2CBearerToken) || string.IsNullOrEmpty(b2CRefreshToken))
            {
                return;
            }

            BearerToken = b2CBearerToken;

            // Removing before adding replaces the stored refresh token for this username with the
            // newly issued one.
            LucidManager.RemoveRefreshToken(username);
            LucidManager.AddRefreshToken(username, b2CRefreshToken);
        }
    }
}

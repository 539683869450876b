using System.Collections.Generic;
using Daldevel.Cryptography;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.WebAuthentication
{
    /// <summary>
    /// Signs a user in to his Daldevel account through an authentication context, keeps his refresh token, refreshes his tokens
    /// and keeps his account private key encrypted with the key of this device.
    /// </summary>
    public class WebAuthentication
    {
        #region Fields
        private readonly DaldevelAuthenticationContext authenticationContext;
        #endregion

        #region Properties
        /// <summary>
        /// Whether the sign-in that the user completes in the web browser has come back.
        /// </summary>
        public static bool AuthenticationComplete { get; set; }

        /// <summary>
        /// Whether the device code of the sign-in expired before the user completed it.
        /// </summary>
        public static bool DeviceTimeoutHit { get; set; }
        #endregion

        #region Constructors
        public WebAuthentication(DaldevelAuthenticationContext authenticationContext)
        {
            this.authenticationContext = authenticationContext;
        }
        #endregion

        #region Methods
        public WebAuthenticationUser Authenticate(string username, bool saveRefreshToken, Dictionary<string, string> parameters)
        {
            var result = this.authenticationContext.AcquireToken(username, parameters);

            if (result == null || string.IsNullOrEmpty(result.AccessToken))
            {
                return null;
            }

            if (saveRefreshToken && !string.IsNullOrEmpty(result.RefreshToken))
            {
                LucidManager.RemoveRefreshToken(username);
                LucidManager.AddRefreshToken(username, result.RefreshToken);
            }

            return new WebAuthenticationUser
            {
                AccessToken = result.AccessToken,
                PrivateKeyBase64Url = result.Values.TryGetValue("private_key", out var privateKey) ? privateKey : null,
                RefreshToken = result.RefreshToken,
                Username = username
            };
        }

        public void ReEncryptWithDeviceKey(byte[] privateKey, string bearerToken)
        {
            var deviceKey = LucidManager.GetOrSetDeviceKey();
            var encryptedPrivateKey = Managed.Encrypt(privateKey, deviceKey.Key.DecodeFromBase64Url()).EncodeToBase64UrlString();

            this.authenticationContext.Put("api/v1/account/encryption-context", bearerToken, new
            {
                DeviceKeyId = deviceKey.Id,
                DeviceEncryptedPrivateKey = encryptedPrivateKey
            });
        }

        /// <summary>
        /// Refreshes the tokens with a refresh token, without signing in: (the new refresh token, the new access token), both null when refused.
        /// </summary>
        public (string, string) RefreshTokenWithoutAuthenticationContext(string refreshToken)
        {
            if (string.IsNullOrEmpty(refreshToken))
            {
                return (null, null);
            }

            var result = this.authenticationContext.AcquireTokenByRefreshToken(refreshToken);

            return result == null ? (null, null) : (result.RefreshToken, result.AccessToken);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Net.Http;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The Hub connections that credential entries open: a Hub client and the Hub key, by Hub and user, after signing in with the Daldevel account.
    /// </summary>
    public static class DaldevelHubCredentialManager
    {
        #region Fields
        private static readonly Dictionary<string, HubClient> Clients = new Dictionary<string, HubClient>(StringComparer.OrdinalIgnoreCase);

        private static readonly Dictionary<string, byte[]> HubKeys = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Methods
        public static (bool success, string bearerToken) Connect(HubCredentialWebAuthentication webAuthentication, string host, string username, string privateKeyBase64Url, byte[] privateKeyBytes)
        {
            var hubClient = new HubClient(host, new HttpClient(new HubClientCredentialDelegate(webAuthentication)));

            AuthenticationResult preLoginResult;

            try
            {
                preLoginResult = hubClient.PreLogin();
            }
            catch (ApiException e)
            {
                LogManager.LogSilentError(e, true);
                return (false, null);
            }

            if (preLoginResult?.AuthenticatedUser == null || preLoginResult.EncryptedHubKey == null || !preLoginResult.AuthenticatedUser.IsEnabled)
            {
                return (false, null);
            }

            byte[] hubKey;

            try
            {
                var devicePrivateKey = Managed.DecryptAsymmetric(privateKeyBase64Url.DecodeFromBase64Url(), privateKeyBytes);
                hubKey = Managed.DecryptAsymmetric(preLoginResult.EncryptedHubKey.DecodeFromBase64(), devicePrivateKey);
            }
            catch (DaldevelCryptoException)
            {
                return (false, null);
            }

            if (hubClient.Login().StatusCode >= 300)
            {
                return (false, null);
            }

            var key = GetKey(host, username);
            lock (Clients)
            {
                Clients[key] = hubClient;
                HubKeys[key] = hubKey;
            }

            return (true, webAuthentication.BearerToken);
        }

        private static string GetKey(string host, string username)
        {
            return (host ?? string.Empty).TrimEnd('/') + "|" + (username ?? string.Empty);
        }
        #endregion
    }
}

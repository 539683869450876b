using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Azure.KeyVault;
using Microsoft.Azure.KeyVault.Models;
using Newtonsoft.Json.Linq;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads secrets from Azure Key Vault with the client credentials (application ID and secret) of an Azure AD application.
    /// </summary>
    public static class AzureKeyVaultManager
    {
        #region Fields
        private static readonly HttpClient httpClient = new HttpClient();
        #endregion

        #region Methods
        /// <summary>
        /// A Key Vault client that signs in as the application <paramref name="clientId"/> whenever the vault asks for a token.
        /// </summary>
        public static KeyVaultClient InitializeClient(string clientId, string clientSecret)
        {
            return new KeyVaultClient(async (authority, resource, scope) => await GetAccessToken(authority, resource, clientId, clientSecret));
        }

        /// <summary>
        /// The secret <paramref name="secretIdentifier"/> (its URL, as https://vault.vault.azure.net/secrets/name[/version]) and an error message, empty on success.
        /// </summary>
        public static async Task<(SecretBundle, string)> RetrieveSecret(string secretIdentifier, KeyVaultClient client)
        {
            if (client == null || string.IsNullOrEmpty(secretIdentifier))
            {
                return (null, Properties.MsgResources.CredentialNotFound);
            }

            if (!Uri.TryCreate(secretIdentifier, UriKind.Absolute, out _))
            {
                return (null, Properties.MsgResources.TheUrlIsNotValid);
            }

            try
            {
                SecretBundle secret = await client.GetSecretAsync(secretIdentifier).ConfigureAwait(false);
                return (secret, string.Empty);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return (null, ex.Message);
            }
        }

        private static async Task<string> GetAccessToken(string authority, string resource, string clientId, string clientSecret)
        {
            var content = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "client_credentials" },
                { "client_id", clientId },
                { "client_secret", clientSecret },
                { "resource", resource },
            });

            using (HttpResponseMessage response = await httpClient.PostAsync(authority.TrimEnd('/') + "/oauth2/token", content).ConfigureAwait(false))
            {
                string answer = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                JObject token = JObject.Parse(answer);
                if (!response.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException(token["error_description"]?.Value<string>() ?? response.ReasonPhrase);
                }

                return token["access_token"]?.Value<string>();
            }
        }
        #endregion
    }
}

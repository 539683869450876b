/*
 * Maps the application's data-source operations (connect, read and save connections, history,
 * logs, attachments, handbook pages, templates and overrides) onto HubClient calls. Connect,
 * ConnectFromDeviceKey and ConnectWithApplicationPassword each build a HubClient, recover the
 * company key from the pre-login result and store both in the static caches at the end of the
 * class. Later calls find them again through GetClient and GetCompanyKey, keyed by data source ID.
 * Connection data is stored server-side as JSON encrypted with the company key, while each entry's
 * sensitive and password fields use per-entry keys that are fetched lazily and cached per data
 * source, vault and connection. GetConnections is the main read path: it decrypts a vault's
 * entries, rebuilds folder paths, shortcuts, templates and the root, and may migrate older
 * entries. Disconnect drops the client and company key, and LogOff clears every cache for a data
 * source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Daldevel.Cryptography;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Lucid.Clients;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Attributes;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.Connections.Attributes;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.ObjectModel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Resources;
using Daldevel.Utils;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;

namespace Daldevel.RemoteDesktopManager.Managers
{
    using Log = Daldevel.Hub.Clients.Log;

    /// <summary>
    /// Stateless apart from the static caches declared at the bottom. Most public members take a
    /// data source ID and fail through GetClient's 401 ApiException when no client is registered
    /// for that ID.
    /// </summary>
    public static class DaldevelHubDataSourceManager
    {
        /// <summary>
        /// Throttle window for transaction-state polling in HasSystemChanged and HasVaultChanged.
        /// If the shared snapshot was refreshed 400 ms ago it is reused. If it was refreshed 1500
        /// ms ago, GetTransactionStates calls the server again.
        /// </summary>
        private const int TRANSACTION_STATES_MIN_OFFSET_MS = 1000;

        /// <summary>
        /// A type test on the current data source, so a null data source yields false.
        /// </summary>
        public static bool IsCurrentDataSource => ConnectionManager.DataSource is HubConnectionDataSource;

        /// <summary>
        /// Records a connection in the user's server-side recent list. Shortcut connections are
        /// never recorded.
        /// </summary>
        public static void AddRecentlyUsed(Guid dataSourceID, Guid repositoryID, Guid userID, Connection connection)
        {
            if (connection.ConnectionType == ConnectionType.Shortcut)
            {
                return;
            }

            // Sensitives and passwords are excluded, and an empty connection array is passed, so
            // FindParentConnectionId finds no parent. The conversion also mutates the passed
            // connection: its RepositoryID is set and its security is reset to Inherit with no
            // permissions.
            var entry = ConvertConnectionToEntry(dataSourceID, repositoryID, connection, true, Array.Empty<Connection>());
            var recentEntry = new RecentEntry
            {
                EntryId = connection.ID,
                VaultId = repositoryID,
                Entry = entry,
                Date = DateTime.Now
            };

            GetClient(dataSourceID).PutUserRecentEntries(userID, recentEntry);
        }

        /// <summary>
        /// The override is serialized, encrypted with the company key and stored under the cached
        /// current user, the vault and the override's ConnectionID. A company key must already be
        /// cached for this data source.
        /// </summary>
        public static void AddUserConnectionOverride(Guid dataSourceID, Guid repositoryID, BaseConnectionOverride connectionOverride)
        {
            var hubClient = GetClient(dataSourceID);
            var user = GetCurrentUserFromCache(dataSourceID);
            var entryOverride = ConvertConnectionOverrideToEntryOverride(dataSourceID, repositoryID, connectionOverride);

            hubClient.PutUserEntryOverride(user.Id, repositoryID, connectionOverride.ConnectionID, entryOverride);
        }

        /// <summary>
        /// Only an exact 200 counts as success here. Any other status, including other 2xx codes,
        /// returns false.
        /// </summary>
        public static bool ClearConnectionHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            return GetClient(dataSourceID).DeleteEntryHistory(repositoryID, connectionID).StatusCode == 200;
        }

        public static void ClearRecentlyUsed(Guid dataSourceID, Guid userID)
        {
            GetClient(dataSourceID).DeleteUserRecentEntries(userID);
        }

        /// <summary>
        /// Removes the open-entry record, using the log's ResultID converted to a Guid as the
        /// open-entry ID.
        /// </summary>
        public static void CloseConnection(Guid dataSourceID, LogConnectionClosedInfo log)
        {
            GetClient(dataSourceID).DeleteOpenEntry(log.ResultID.ToGuid());
        }

        /// <summary>
        /// Interactive login. The order is PreLogin, then DecryptHubKey (which stores the company
        /// key), then Login, then persisting both contexts as JSON and registering the client. Any
        /// failed step returns false before the client is registered.
        /// </summary>
        public static bool Connect(HubConnectionDataSource dataSource, string privateKeyBase64Url, byte[] privateKeyBytes)
        {
            // Every request from this client passes through a HubClientDelegate built on the data
            // source's WebAuthentication.
            var httpClientHandler = new HubClientDelegate(dataSource.WebAuthentication);
            var httpClient = new HttpClient(httpClientHandler);
            var hubClient = new HubClient(dataSource.HubHost, httpClient);

            AuthenticationResult preLoginResult;

            try
            {
                preLoginResult = hubClient.PreLogin();
            }
            catch (ApiException e)
            {
                // HandlePreLoginException translates the status code and response body into a
                // user-facing message. Only ApiException is caught here; other exceptions
                // propagate to the caller.
                HandlePreLoginException(e);
                return false;
            }

            if (!DecryptHubKey(dataSource, preLoginResult, privateKeyBase64Url, privateKeyBytes))
            {
                return false;
            }

            // Login is attempted only after the company key was recovered, so a user whose key
            // cannot be decrypted never completes login.
            var loginResult = hubClient.Login();

            if (loginResult.StatusCode != (int)HttpStatusCode.OK)
            {
                return false;
            }

            // Both contexts are saved as compact JSON on the data source. ConnectOffline later
            // reads them back to recover the company key without a network call.
            // GetLucidEncryptionContext makes one more HTTP request here.
            dataSource.LucidEncryptionContextJson = JsonManager.SaveObjectToString(GetLucidEncryptionContext(dataSource), Newtonsoft.Json.Formatting.None);
            dataSource.HubContextJson = JsonManager.SaveObjectToString(preLoginResult, Newtonsoft.Json.Formatting.None);

            // The client is registered under both the data source ID and the authenticated user's
            // vault ID, so calls keyed by either ID resolve to the same HubClient.
            SetClient(dataSource.ID, hubClient);
            SetClient(preLoginResult.AuthenticatedUser.VaultId, hubClient);

            return true;
        }

        /// <summary>
        /// Login without prompting. It needs a stored device key and a refresh token, then follows
        /// the same PreLogin, decrypt, Login and persist sequence as Connect. The company key comes
        /// through DecryptHubKeyViaDeviceKey instead.
        /// </summary>
        public static bool ConnectFromDeviceKey(HubConnectionDataSource dataSource)
        {
            if (LucidManager.GetDeviceKey() == null || dataSource.WebAuthentication.RefreshToken == null)
            {
                return false;
            }

            var httpClientHandler = new HubClientDelegate(dataSource.WebAuthentication);
            var httpClient = new HttpClient(httpClientHandler);
            var hubClient = new HubClient(dataSource.HubHost, httpClient);

            EncryptionContext encryptionContext = null;

            // The encryption context is fetched before PreLogin. Any exception is logged and
            // treated as a missing context, and the method returns false without contacting the
            // hub.
            try
            {
                encryptionContext = GetLucidEncryptionContext(dataSource);
            }
            catch (Exception e)
            {
                LogManager.LogError(e);
            }

            if (encryptionContext == null)
            {
                return false;
            }

            AuthenticationResult preLoginResult;

            try
            {
                preLoginResult = hubClient.PreLogin();
            }
            catch (ApiException e)
            {
                HandlePreLoginException(e);
                return false;
            }

            if (!DecryptHubKeyViaDeviceKey(dataSource, preLoginResult, encryptionContext))
            {
                return false;
            }

            var loginResult = hubClient.Login();

            if (loginResult.StatusCode != (int)HttpStatusCode.OK)
            {
                return false;
            }

            // The already fetched context is stored, unlike Connect, which fetches it again at
            // this point.
            dataSource.LucidEncryptionContextJson = JsonManager.SaveObjectToString(encryptionContext, Newtonsoft.Json.Formatting.None);
            dataSource.HubContextJson = JsonManager.SaveObjectToString(preLoginResult, Newtonsoft.Json.Formatting.None);

            SetClient(dataSource.ID, hubClient);
            SetClient(preLoginResult.AuthenticatedUser.VaultId, hubClient);

            return true;
        }

        /// <summary>
        /// Offline recovery of the company key for a shared data source. An already cached key
        /// short-circuits with true. Otherwise it needs both persisted contexts and the user's
        /// offline password, and only the company key is restored: no HubClient is registered, so
        /// methods that use GetClient still throw until an online connect.
        /// </summary>
        public static bool ConnectOffline(HubConnectionDataSource sharedDataSource, bool shouldPromptForPassword)
        {
            var companyKey = GetCompanyKey(sharedDataSource.ID);

            if (companyKey != null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(sharedDataSource.HubContextJson) || string.IsNullOrEmpty(sharedDataSource.LucidEncryptionContextJson))
            {
                return false;
            }

            // Both JSON contexts are deserialized before the prompt check. When
            // shouldPromptForPassword is false, the method returns false unless the key was
            // already cached above.
            var hubPreLoginResult = JsonManager.LoadObjectFromString<AuthenticationResult>(sharedDataSource.HubContextJson);
            var lucidEncryptionContext = JsonManager.LoadObjectFromString<EncryptionContext>(sharedDataSource.LucidEncryptionContextJson);

            if (!shouldPromptForPassword)
            {
                return false;
            }

            // The user may cancel the password dialog, which yields false and leaves the caches
            // untouched.
            if (!TryGetHubOfflinePrivateKeyBytes(lucidEncryptionContext, out var privateKeyBytes))
            {
                return false;
            }

            try
            {
                // The pre-login result's base64 EncryptedHubKey is decrypted asymmetrically with
                // the private key bytes obtained from the dialog. Only DaldevelCryptoException is
                // turned into false; any other exception propagates.
                companyKey = Managed.DecryptAsymmetric(hubPreLoginResult.EncryptedHubKey.DecodeFromBase64(), privateKeyBytes);

                // Stored under both IDs, matching the online connect paths.
                SetCompanyKey(sharedDataSource.ID, companyKey);
                SetCompanyKey(hubPreLoginResult.AuthenticatedUser.VaultId, companyKey);
                return true;
            }
            catch (DaldevelCryptoException)
            {
                return false;
            }
        }

        /// <summary>
        /// The private vault has no stored context of its own here. It counts as offline-ready only
        /// when a company key is already cached under its ID, and a null data source gives false.
        /// </summary>
        public static bool ConnectOffline(HubPrivateConnectionDataSource userDataSource)
        {
            return userDataSource != null && GetCompanyKey(userDataSource.ID) != null;
        }

        /// <summary>
        /// Connects with an application key instead of interactive authentication. The key is sent
        /// in an "AppUser" Authorization header, the timeout is 30 minutes, and a "hub-platform"
        /// header is added to every request.
        /// </summary>
        public static bool ConnectWithApplicationPassword(HubConnectionDataSource dataSource, string applicationKey, byte[] privateKeyBytes)
        {
            var httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMinutes(30),
                DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue("AppUser", applicationKey) }
            };
            httpClient.DefaultRequestHeaders.Add("hub-platform", 2.ToString());

            var hubClient = new HubClient(dataSource.HubHost, httpClient);
            // The client is registered before PreLogin, so it is already reachable through
            // GetClient even when this method then returns false. PreLogin is not wrapped, so an
            // ApiException from it propagates.
            SetClient(dataSource.ID, hubClient);

            var preLoginResult = hubClient.PreLogin();

            if (preLoginResult?.AuthenticatedUser == null || preLoginResult.EncryptedHubKey == null || !preLoginResult.AuthenticatedUser.IsEnabled)
            {
                return false;
            }

            try
            {
                // Unlike the interactive paths, the hub key is decrypted symmetrically with
                // privateKeyBytes. The result is stored only under the data source ID, not under a
                // vault ID.
                var applicationPasswordDecryptionKey = Managed.Decrypt(preLoginResult.EncryptedHubKey.DecodeFromBase64(), privateKeyBytes);

                if (applicationPasswordDecryptionKey == null)
                {
                    return false;
                }
                
                SetCompanyKey(dataSource.ID, applicationPasswordDecryptionKey);
            }
            catch
            {
                return false;
            }

            var response1 = hubClient.Login();

            return response1.StatusCode == (int)HttpStatusCode.OK;
        }

        /// <summary>
        /// Creation and update are the same PUT keyed by the page ID, so creating delegates to
        /// UpdateHandbookPage.
        /// </summary>
        public static void CreateHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, ConnectionHandbookPage handbook)
        {
            UpdateHandbookPage(dataSourceID, repositoryID, connectionID, handbook);
        }

        /// <summary>
        /// Reverses what ConvertEntryToCommonConnection stored on connection.Hub. The per-entry
        /// keys are kept there encrypted with the company key, and this turns them back into raw
        /// key bytes. A missing key yields null.
        /// </summary>
        public static void DecryptHubConnectionKeys(Guid dataSourceID, Connection connection)
        {
            connection.Hub.SensitiveKey = DecryptHubConnectionKey(dataSourceID, connection.Hub.EncryptedSensitiveKey);
            connection.Hub.PasswordKey = DecryptHubConnectionKey(dataSourceID, connection.Hub.EncryptedPasswordKey);
        }

        /// <summary>
        /// Recovers the company key in two steps. privateKeyBase64Url is decoded and decrypted
        /// asymmetrically with privateKeyBytes to get the device private key. That key re-encrypts
        /// the stored web authentication and then decrypts the base64 EncryptedHubKey.
        /// </summary>
        public static bool DecryptHubKey(HubConnectionDataSource dataSource, AuthenticationResult preLoginResult, string privateKeyBase64Url, byte[] privateKeyBytes)
        {
            // The user must be present, enabled and have an encrypted hub key. The detail message
            // reports which of the three checks failed.
            if (preLoginResult is null || preLoginResult.AuthenticatedUser is null || preLoginResult.EncryptedHubKey is null || preLoginResult.AuthenticatedUser.IsEnabled != true)
            {
                UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, $"User found: {!(preLoginResult?.AuthenticatedUser is null)}{Environment.NewLine}Key found:{!(preLoginResult?.EncryptedHubKey is null)}{Environment.NewLine}User enabled:{preLoginResult?.AuthenticatedUser?.IsEnabled == true}");
                return false;
            }

            byte[] companyKey;

            try
            {
                var devicePrivateKey = Managed.DecryptAsymmetric(privateKeyBase64Url.DecodeFromBase64Url(), privateKeyBytes);
                dataSource.WebAuthentication.ReEncryptWithDeviceKey(devicePrivateKey);
                companyKey = Managed.DecryptAsymmetric(preLoginResult.EncryptedHubKey.DecodeFromBase64(), devicePrivateKey);
            }
            catch (Exception)
            {
                UIManager.ShowMessage(MsgResources.InvitationStateInvalidPleaseContactYourAdministratorToRequestAnInvitation);
                return false;
            }

            if (companyKey is null)
            {
                UIManager.ShowMessage(MsgResources.UnknownError);
                return false;
            }

            // Stored under both the data source ID and the user's vault ID, so GetCompanyKey
            // succeeds for either.
            SetCompanyKey(dataSource.ID, companyKey);
            SetCompanyKey(preLoginResult.AuthenticatedUser.VaultId, companyKey);

            return true;
        }

        /// <summary>
        /// Same guard and storage as DecryptHubKey, but the private key comes from the locally
        /// stored device key instead of key material supplied by the caller.
        /// </summary>
        public static bool DecryptHubKeyViaDeviceKey(HubConnectionDataSource dataSource, AuthenticationResult preLoginResult, EncryptionContext ctx)
        {
            if (preLoginResult is null || preLoginResult.AuthenticatedUser is null || preLoginResult.EncryptedHubKey is null || preLoginResult.AuthenticatedUser.IsEnabled != true)
            {
                UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, $"User found: {!(preLoginResult?.AuthenticatedUser is null)}{Environment.NewLine}Key found:{!(preLoginResult?.EncryptedHubKey is null)}{Environment.NewLine}User enabled:{preLoginResult?.AuthenticatedUser?.IsEnabled == true}");
                return false;
            }

            var deviceKey = LucidManager.GetDeviceKey();

            if (deviceKey == null)
            {
                return false;
            }

            byte[] companyKey;

            try
            {
                // The context's base64url DeviceEncryptedPrivateKey is decrypted symmetrically
                // with the base64url-decoded device key. The resulting private key then decrypts
                // the hub key asymmetrically.
                var encryptionPrivateKey = Managed.Decrypt(ctx.DeviceEncryptedPrivateKey.DecodeFromBase64Url(), deviceKey.Key.DecodeFromBase64Url());
                companyKey = Managed.DecryptAsymmetric(preLoginResult.EncryptedHubKey.DecodeFromBase64(), encryptionPrivateKey);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return false;
            }

            if (companyKey is null)
            {
                UIManager.ShowMessage(MsgResources.UnknownError);
                return false;
            }

            SetCompanyKey(dataSource.ID, companyKey);
            SetCompanyKey(preLoginResult.AuthenticatedUser.VaultId, companyKey);
            return true;
        }

        public static void DeleteAttachment(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid attachmentID)
        {
            GetClient(dataSourceID).DeleteAttachment(repositoryID, connectionID, attachmentID);
        }

        /// <summary>
        /// Reports true whenever DeleteEntry returns; the result of that call is not examined.
        /// </summary>
        public static bool DeleteConnection(Guid dataSourceId, Guid repositoryId, Guid connectionId)
        {
            GetClient(dataSourceId).DeleteEntry(repositoryId, connectionId);

            return true;
        }

        public static void DeleteHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
        {
            GetClient(dataSourceID).DeleteHandbookPage(repositoryID, connectionID, handbookPageID);
        }

        public static void DeleteHandbookPageHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID, int version)
        {
            GetClient(dataSourceID).DeleteHandbookPageHistory(repositoryID, connectionID, handbookPageID, version);
        }

        public static void DeletePasswordTemplate(Guid dataSourceId, Guid templateId)
        {
            GetClient(dataSourceId).DeletePasswordTemplate(templateId);
        }

        /// <summary>
        /// Only ApiException is mapped to false; other exceptions propagate.
        /// </summary>
        public static bool DeleteTemplate(Guid dataSourceId, Guid templateId)
        {
            var hubClient = GetClient(dataSourceId);

            try
            {
                hubClient.DeleteEntryTemplate(templateId);
            }
            catch (ApiException)
            {
                return false;
            }

            return true;
        }

        public static void DeleteUserConnectionOverride(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            var hubClient = GetClient(dataSourceID);
            var user = GetCurrentUserFromCache(dataSourceID);

            hubClient.DeleteUserEntryOverride(user.Id, repositoryID, connectionID);
        }

        /// <summary>
        /// Removes only the client and the company key. Users, groups, vaults, per-entry keys and
        /// transaction states stay cached until LogOff.
        /// </summary>
        public static void Disconnect(Guid dataSourceId)
        {
            RemoveClient(dataSourceId);
            RemoveCompanyKey(dataSourceId);
        }

        /// <summary>
        /// Lists the vaults that are both Shared and Active. Each result carries the server Vault
        /// object in Tag.
        /// </summary>
        public static RepositoryEntity[] GetActiveSharedVaults(Guid dataSourceId)
        {
            var client = GetClient(dataSourceId);
            var vaults = client.GetVaults();

            // The converted user's CustomSecurityEntity, which ConvertUserToUserEntity fills from
            // CanAccessOffline, decides IsAllowedOffline. Every vault in the result gets the same
            // value.
            var user = GetCurrentUser(dataSourceId);
            return vaults.Where(v => v.Type == VaultType.Shared).Where(v => v.State == VaultState.Active)
                .Select(vault => new RepositoryEntity
                {
                    ID = vault.Id,
                    Description = vault.Description,
                    Name = vault.Name,
                    Tag = vault,
                    IsAllowedOffline = user.UserSecurity.CustomSecurityEntity.AllowOfflineMode
                }).ToArray();
        }

        /// <summary>
        /// Attachment content uses two key levels. The "data-key" response header holds the file
        /// key encrypted with the company key. The body is buffered fully into memory and decrypted
        /// with that file key, mirroring SaveAttachment.
        /// </summary>
        public static byte[] GetAttachmentContent(Guid dataSourceId, Guid repositoryId, Guid connectionId, Guid attachmentId)
        {
            var fileResponse = GetClient(dataSourceId).GetAttachmentFile(repositoryId, connectionId, attachmentId);

            // A missing header falls back to an empty string, which is then passed to
            // DecryptWithKey.
            var dataKey = fileResponse.Headers.ContainsKey("data-key") ? fileResponse.Headers["data-key"].First() : string.Empty;

            var fileKey = Managed.DecryptWithKey(dataKey, GetCompanyKey(dataSourceId));

            using (var memoryStream = new MemoryStream())
            {
                fileResponse.Stream.CopyTo(memoryStream);
                return Managed.DecryptWithKey(memoryStream.ToArray(), fileKey);
            }
        }

        public static IEnumerable<AttachmentItem> GetAttachments(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            // Each attachment's Data is decrypted with the company key into AttachmentItem JSON.
            // ToList runs the decryption now rather than on enumeration.
            return GetClient(dataSourceID).GetAttachments(repositoryID, connectionID).Select(attachment => Managed.DecryptWithKeyAsUtf8String(attachment.Data, GetCompanyKey(dataSourceID))).Select(JsonManager.LoadObjectFromString<AttachmentItem>).ToList();
        }

        public static AuthenticatedUser GetAuthenticatedUser(Guid dataSourceID)
        {
            return GetCurrentUserFromCache(dataSourceID);
        }

        /// <summary>
        /// Lazily creates an empty state object per data source, so SetSystemTransactionState and
        /// SetVaultTransactionState always have an instance to mutate.
        /// </summary>
        public static TransactionStates GetCachedTransactionStates(Guid dataSourceID)
        {
            if (!transactionStatesCache.Contains(dataSourceID))
            {
                var empty = new TransactionStates
                {
                    System = new HubTransactionState(),
                    Vaults = new Dictionary<string, VaultTransactionState>()
                };
                transactionStatesCache.Set(dataSourceID, empty);
            }

            return transactionStatesCache.Get(dataSourceID);
        }

        /// <summary>
        /// Every historical version is decrypted and its group rebuilt against the connections
        /// currently loaded in the vault's engine. Versions are then shaped into history rows with
        /// the modifier's name from the hub's user history.
        /// </summary>
        public static ConnectionHistoryEntity[] GetConnectionHistories(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            var client = GetClient(dataSourceID);
            var currentConnections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
            var users = client.GetUsersHistory();

            // The Select is lazy, but ToArray below runs it before the method returns. Each
            // version costs one decryption and one user lookup.
            var connectionHistories = client.GetEntryHistory(repositoryID, connectionID).Select(previousEntry => {
                var connection = ConvertEntryToConnection(dataSourceID, repositoryID, previousEntry, currentConnections);
                return ConvertConnectionToConnectionHistoryEntity(previousEntry, connection, users);
            });

            return connectionHistories.ToArray();
        }

        /// <summary>
        /// Single-version form of GetConnectionHistories, using the same conversion on the
        /// requested version.
        /// </summary>
        public static ConnectionHistoryEntity GetConnectionHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID, int version)
        {
            var client = GetClient(dataSourceID);
            var currentConnections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
            var users = client.GetUsersHistory();
            var entryHistoryVersion = client.GetEntryHistoryVersion(repositoryID, connectionID, version);
            var connection = ConvertEntryToConnection(dataSourceID, repositoryID, entryHistoryVersion, currentConnections);
            return ConvertConnectionToConnectionHistoryEntity(entryHistoryVersion, connection, users);
        }

        /// <summary>
        /// Logs are mapped with the given connection ID. ConvertLogToConnectionLogEntity throws if
        /// a log's user is absent from the user history.
        /// </summary>
        public static ConnectionLogEntity[] GetConnectionLogs(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            var client = GetClient(dataSourceID);
            var users = client.GetUsersHistory();

            var entryLogs = client.GetEntryLogs(repositoryID, connectionID).Select(log => ConvertLogToConnectionLogEntity(log, repositoryID, connectionID, users));
            return entryLogs.ToArray();
        }

        /// <summary>
        /// Produces one password row per historical version, with the version number as ItemID. The
        /// password is extracted from each decrypted version through
        /// ConnectionManager.ExtractPassword.
        /// </summary>
        public static PasswordHistory[] GetConnectionPasswordHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            var client = GetClient(dataSourceID);
            var currentConnections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
            var users = client.GetUsersHistory();

            var passwordHistories = client.GetEntryHistory(repositoryID, connectionID).Select(history => {
                var connection = ConvertEntryToConnection(dataSourceID, repositoryID, history, currentConnections);

                return new PasswordHistory
                {
                    IsRevealed = false,
                    ItemID = history.Metadata.Version.ToString(),
                    LoggedModifiedBy = users.First(u => u.Id.Equals(history.Audit.ModifiedBy)).Name,
                    ModifiedDateTime = history.Audit.ModifiedDate.ToLocalTime(),
                    Password = ConnectionManager.ExtractPassword(connection, true)
                };
            });

            return passwordHistories.ToArray();
        }

        /// <summary>
        /// Main load path for a vault. It decrypts all entries into connections, applies
        /// permissions and audit data, adds shortcut and template connections and a root when
        /// needed, and migrates older entries. The result is the flat list of all of them.
        /// </summary>
        public static Connection[] GetConnections(Guid dataSourceID, Guid repositoryID, Guid dataSourceVerison, long repositoryVersion)
        {
            using (DebugStopwatchManager.Create("HB -> GetConnections"))
            {
                var hubClient = GetClient(dataSourceID);
                // Most lookups here go through caches filled on first use per data source: user,
                // groups, vault and user history. Transaction states are always fetched fresh,
                // which also refreshes the shared timestamp used by HasSystemChanged and
                // HasVaultChanged.
                var user = GetAuthenticatedUser(dataSourceID);
                var userGroups = GetGroups(dataSourceID);
                var vaultInfo = GetVault(dataSourceID, repositoryID);
                var vaultPermission = GetVaultPermissions(vaultInfo, user, userGroups);
                var userHistories = GetUserHistory(dataSourceID);
                var transactionStates = GetTransactionStates(dataSourceID);
                // Only this vault's state is copied into the cached states. Other vaults keep
                // their previous values.
                SetVaultTransactionState(dataSourceID, repositoryID, transactionStates);
                
                // Fetch all the entries in the vault
                var entries = GetVaultEntries(hubClient, user, repositoryID, dataSourceVerison, repositoryVersion);
                var entryTemplates = hubClient.GetEntryTemplates();

                // Import all entries as connections and reconstruct the groups
                var hasRootConnection = false;
                // Migration is needed when the vault or any single entry is older than
                // WindowsFramework_2. Entries can raise the flag even when the vault itself is
                // current.
                var needsMigration = vaultInfo.Version < VaultVersion.WindowsFramework_2;
                var shortcuts = new Dictionary<Guid, HashSet<Entry>>();
                var connections = new Dictionary<Guid, Connection>();
                var entriesById = new Dictionary<Guid, Entry>();

                foreach (var entry in entries)
                {
                    needsMigration = needsMigration || entry.Metadata.VaultVersion < VaultVersion.WindowsFramework_2;
                    // Add throws on a duplicate entry ID, so the server's entry list must have
                    // unique IDs.
                    entriesById.Add(entry.Id, entry);

                    if (entry.Metadata.Type == EntryType.Shortcut)
                    {
                        // Shortcuts are collected by target ID and turned into connections only
                        // after every real entry has been converted, because they copy the
                        // target's name and audit. Shortcuts without a target are dropped.
                        if (entry.Metadata.TargetEntryId != null)
                        {
                            if (!shortcuts.ContainsKey(entry.Metadata.TargetEntryId.Value))
                            {
                                shortcuts.Add(entry.Metadata.TargetEntryId.Value, new HashSet<Entry>());
                            }

                            shortcuts[entry.Metadata.TargetEntryId.Value].Add(entry);
                        }
                    }
                    else
                    {
                        // The ICollection<Entry> overload rebuilds the group path by walking
                        // ParentId through the raw entries. That works in any order, unlike the
                        // dictionary overload, which needs parents converted first.
                        var connection = ConvertEntryToConnection(dataSourceID, repositoryID, entry, entries);

                        // If it's the root, alter permissions
                        if (connection.ConnectionType == ConnectionType.Root)
                        {
                            hasRootConnection = true;
                            ApplyPermissionsToConnection(connection, user, vaultPermission);
                        }
                        else if (entry.AggregatedUserPermissions == null)
                        {
                            ApplyPermissionsToConnection(connection, user, vaultPermission);
                        }
                        else
                        {
                            ApplyPermissionsToConnection(connection, user, entry.AggregatedUserPermissions);
                        }

                        ApplyAuditToConnection(entry, connection, userHistories);
                        connection.PrepareSensitives();
                        connection.PreparePasswords();

                        connections.Add(connection.ID, connection);
                    }
                }

                // Create shortcuts
                foreach (var targetEntryId in shortcuts.Keys)
                {
                    // A shortcut is materialized only when its target is a converted connection of
                    // this load. Shortcuts to templates, to other shortcuts or to missing entries
                    // are skipped.
                    if (connections.ContainsKey(targetEntryId))
                    {
                        var targetConnection = connections[targetEntryId];
                        var originalEntry = entriesById[targetEntryId];

                        foreach (var shortcutEntry in shortcuts[targetEntryId])
                        {
                            // The dictionary overload takes the parent's already built Group. A
                            // shortcut is never a Folder, so it adds no node: a shortcut whose
                            // parent folder has Group "Servers\Web" gets "Servers\Web".
                            var groups = BuildConnectionGroup(connections, shortcutEntry, string.Empty);

                            // A shortcut whose computed group equals the target's Groups is not
                            // added.
                            if (!groups.Equals(targetConnection.Groups))
                            {
                                var shortcutConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.Shortcut, false);
                                shortcutConnection.ID = shortcutEntry.Id;
                                shortcutConnection.Name = targetConnection.Name;
                                shortcutConnection.Group = groups;
                                shortcutConnection.IsReadOnly = true;
                                shortcutConnection.Shortcut.SourceID = shortcutEntry.Metadata.TargetEntryId.ToString();

                                // Audit data comes from the target entry, so the shortcut shows
                                // the target's creator and dates.
                                ApplyAuditToConnection(originalEntry, shortcutConnection, userHistories);
                                // Shortcuts are read-only views. Only DeleteEntries is taken from
                                // the shortcut entry's own aggregated permissions, which must
                                // therefore be non-null.
                                var permission = new EntryPermission
                                {
                                    ViewEntries = true,
                                    AddEntries = false,
                                    EditEntries = false,
                                    DeleteEntries = shortcutEntry.AggregatedUserPermissions.DeleteEntries,
                                    ExecuteEntries = false,
                                    ViewPassword = false,
                                    ViewPasswordHistory = false,
                                    ViewEntryLogs = false,
                                    ViewEntryHistory = false,
                                    ManageAttachments = false,
                                    ManageDocumentation = false
                                };
                                ApplyPermissionsToConnection(shortcutConnection, user, permission);
                                connections.Add(shortcutConnection.ID, shortcutConnection);
                            }
                        }
                    }
                }

                // Entry templates become connections in the same list, keyed by template ID. Their
                // sensitives and passwords are decrypted right away with the keys carried in
                // template metadata. A template ID equal to an existing connection ID makes Add
                // throw.
                foreach (var entryTemplate in entryTemplates)
                {
                    var connection = ConvertEntryToConnection(dataSourceID, repositoryID, entryTemplate, entries);
                    ApplyAuditToConnection(entryTemplate, connection, userHistories);
                    ResolveEntryTemplateSensitivesAndPasswords(entryTemplate, connection);
                    connections.Add(entryTemplate.Id, connection);
                }

                // Without a root entry, a root is synthesized with DataVersion set to the number
                // of migration actions. It is persisted only if the user may add entries, so
                // read-only users get a local-only root.
                if (!hasRootConnection)
                {
                    var root = Connection.CreateRoot(null);
                    root.Root.DataVersion = MigrationConnectionManager.Actions.Length;
                    ApplyPermissionsToConnection(root, user, vaultPermission);
                    connections.Add(root.ID, root);

                    if (vaultPermission.AddEntries)
                    {
                        SaveConnection(dataSourceID, repositoryID, root);
                    }
                }

                // Migration runs after the root and shortcuts exist, so folder lookups in
                // MigrateEntries see the complete list. MigrateEntries also adds the folder
                // connections it creates to this dictionary.
                if (needsMigration)
                {
                    MigrateEntries(dataSourceID, repositoryID, connections, entriesById);
                }

                return connections.Values.ToArray();
            }
        }

        public static UserEntity GetCurrentUser(Guid dataSourceID)
        {
            return ConvertUserToUserEntity(GetCurrentUserFromCache(dataSourceID));
        }

        /// <summary>
        /// Picks the first active shared vault in the order the server returned them, or null when
        /// there is none.
        /// </summary>
        public static RepositoryEntity GetDefaultRepository(Guid dataSourceID)
        {
            var activeVaults = GetActiveSharedVaults(dataSourceID);

            if (activeVaults == null || activeVaults.Length == 0)
            {
                return null;
            }
            
            return activeVaults[0];
        }

        public static ConnectionHistoryEntity[] GetDeletedEntries(Guid dataSourceID, Guid repositoryID)
        {
            var hubClient = GetClient(dataSourceID);
            var users = hubClient.GetUsersHistory();

            // Rows are shaped from the deleted-entry records themselves; no entry data is
            // decrypted.
            var deletedEntries = hubClient.GetDeletedEntries(repositoryID).Select(de => ConvertDeletedEntryToConnectionHistoryEntry(de, repositoryID, users));

            return deletedEntries.ToArray();
        }

        /// <summary>
        /// Groups are fetched once per data source and stay cached until LogOff, so membership
        /// changes on the server are not seen before then.
        /// </summary>
        public static ICollection<Group> GetGroups(Guid dataSourceID)
        {
            if (!groupsCache.Contains(dataSourceID))
            {
                var groups = GetClient(dataSourceID).GetGroups();
                groupsCache.Set(dataSourceID, groups);
            }

            return groupsCache.Get(dataSourceID);
        }

        public static ConnectionHandbookPage GetHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
        {
            // The page's Data is decrypted with the company key and deserialized as a full
            // ConnectionHandbookPage.
            return JsonManager.LoadObjectFromString<ConnectionHandbookPage>(Managed.DecryptWithKeyAsUtf8String(GetClient(dataSourceID).GetHandbookPage(repositoryID, connectionID, handbookPageID).Data, GetCompanyKey(dataSourceID)));
        }

        /// <summary>
        /// Version 1 is marked "i" and every later version "u". Both username fields carry the
        /// modifier's email, and First throws if the modifier is missing from user history.
        /// </summary>
        public static ConnectionHandbookPageHistory[] GetHandbookPageHistories(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid handbookPageID)
        {
            var client = GetClient(dataSourceID);
            var users = client.GetUsersHistory();
            var handbooksHistories = client.GetHandbookPageHistories(repositoryID, connectionID, handbookPageID).Select(history => new ConnectionHandbookPageHistory {
                ConnectionID = connectionID.ToString(),
                ConnectionHandbookPageID = handbookPageID.ToString(),
                Version = history.Version,
                Name = history.Name,
                HistoryType = history.Version == 1 ? "i" : "u",
                IsRevertable = true,
                ModifiedDate = history.Audit.ModifiedDate.ToLocalTime(),
                ModifiedUsername = users.First(u => u.Id.Equals(history.Audit.ModifiedBy)).Email,
                ModifiedLoggedUsername = users.First(u => u.Id.Equals(history.Audit.ModifiedBy)).Email,
                Data = Managed.DecryptWithKeyAsUtf8String(history.Data, GetCompanyKey(dataSourceID))
            })
            .Select(history => {
                // The decrypted Data holds a whole serialized page. This second step replaces it
                // with that page's inner Data, so each history row exposes only the page content.
                history.Data = JsonManager.LoadObjectFromString<ConnectionHandbookPage>(history.Data).Data;
                return history;
            });

            return handbooksHistories.ToArray();
        }

        public static IEnumerable<ConnectionHandbookPage> GetHandbookPages(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            return GetClient(dataSourceID).GetHandbookPages(repositoryID, connectionID).Select(handbookPage => Managed.DecryptWithKeyAsUtf8String(handbookPage.Data, GetCompanyKey(dataSourceID))).Select(JsonManager.LoadObjectFromString<ConnectionHandbookPage>).ToList();
        }

        /// <summary>
        /// Requests the account encryption context from the authority in the cloud login
        /// parameters. The current device key's ID is sent, or null when there is no device key.
        /// </summary>
        public static EncryptionContext GetLucidEncryptionContext(HubConnectionDataSource dataSource)
        {
            var user = CloudManager.GetLoginParameters();

            var httpClientHandler = new HubClientDelegate(dataSource.WebAuthentication);
            var httpClient = new HttpClient(httpClientHandler);

            var lucidClient = new LucidClient(user.Authority, httpClient);
            return lucidClient.ApiV1AccountEncryptionContext(LucidManager.GetDeviceKey()?.Id);
        }

        public static ConnectionLogEntity[] GetOpenedConnections(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            var hubClient = GetClient(dataSourceID);
            var users = hubClient.GetUsersHistory().ToDictionary(u => u.Id);

            // These three overloads differ only in scope: one connection, one vault, or the whole
            // hub. Opened entries whose creator is unknown get a null LoggedUserName instead of
            // throwing.
            var openedEntries = hubClient.GetEntryOpenEntries(repositoryID, connectionID).Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID, oe, users));
            return openedEntries.ToArray();
        }

        public static ConnectionLogEntity[] GetOpenedConnections(Guid dataSourceID, Guid repositoryID)
        {
            var hubClient = GetClient(dataSourceID);
            var users = hubClient.GetUsersHistory().ToDictionary(u => u.Id);

            var openedEntries = hubClient.GetVaultOpenEntries(repositoryID).Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID, oe, users));
            return openedEntries.ToArray();
        }

        public static ConnectionLogEntity[] GetOpenedConnections(Guid dataSourceID)
        {
            var hubClient = GetClient(dataSourceID);
            var users = hubClient.GetUsersHistory().ToDictionary(u => u.Id);

            var openedEntries = hubClient.GetHubOpenEntries().Select(oe => ConvertOpenedEntryToConnectionLogEntity(dataSourceID, oe, users));
            return openedEntries.ToArray();
        }

        /// <summary>
        /// Scans every historical version of the connection and keeps only those whose password
        /// list still contains an item with the given ID. A version where the item was absent
        /// yields no row, so the result may hold fewer rows than there are versions.
        /// </summary>
        public static PasswordHistory[] GetPasswordListPasswordHistory(Guid dataSourceID, Guid repositoryID, Guid connectionID, string passwordListItemId)
        {
            var client = GetClient(dataSourceID);
            var currentConnections = GetCurrentConnections(dataSourceID, repositoryID).ToArray();
            var users = client.GetUsersHistory();
            var entryHistory = client.GetEntryHistory(repositoryID, connectionID);

            var passwordHistories = new List<PasswordHistory>();

            foreach (var history in entryHistory)
            {
                var connection = ConvertEntryToConnection(dataSourceID, repositoryID, history, currentConnections);

                var credentialItem = connection.Credentials.PasswordList.FirstOrDefault(item =>
                    item.Id == passwordListItemId
                );

                if (credentialItem != null)
                {
                    var item = new PasswordHistory
                    {
                        IsRevealed = false,
                        ItemID = history.Metadata.Version.ToString(),
                        LoggedModifiedBy = users.First(u => u.Id.Equals(history.Audit.ModifiedBy)).Name,
                        ModifiedDateTime = history.Audit.ModifiedDate,
                        Password = credentialItem.Password
                    };

                    passwordHistories.Add(item);
                }
            }

            return passwordHistories.ToArray();
        }

        public static IEnumerable<PasswordConfiguration> GetPasswordTemplates(Guid dataSourceID)
        {
            // Fetches the templates once. The returned Select is lazy and maps them again on every
            // enumeration. Null minimum counts become 0, and Mode is always AdvancedMinCount.
            return GetClient(dataSourceID).GetPasswordTemplates().Select(template => new PasswordConfiguration
            {
                ID = template.Id.ToString(),
                Name = template.Name,
                Length = template.MinPasswordLength,
                IncludeLowerCase = template.LowercaseCharUsage,
                LowerCaseMin = template.MinLowercaseLetterCount.GetValueOrDefault(),
                IncludeUpperCase = template.UppercaseCharUsage,
                UpperCaseMin = template.MinUppercaseLetterCount.GetValueOrDefault(),
                IncludeDigits = template.DigitCharUsage,
                DigitsMin = template.MinDigitCharCount.GetValueOrDefault(),
                CustomCharacters = template.CustomChars,
                CustomCharactersMin = template.MinCustomCharCount.GetValueOrDefault(),
                ExcludeCharacters = template.ExcludedChars,
                Symbols = template.MinSymbolCharCount.GetValueOrDefault(),
                Mode = PasswordGeneratorMode.AdvancedMinCount
            });
        }

        public static List<MRUConnection> GetRecentlyUsed(Guid dataSourceID, Guid userID)
        {
            // Sorted newest first by local date.
            var recents = GetClient(dataSourceID).GetUserRecentEntries(userID).ToList();

            recents.Sort((a, b) => DateTime.Compare(b.Date.ToLocalTime(), a.Date.ToLocalTime()));

            // Take runs before the empty-data filter. With MRUMaxItem 10 and three of the ten
            // newest recents having empty Data, seven items are returned.
            return recents.Take(OptionManager.Options.MRUMaxItem).Where(recentEntry => !string.IsNullOrEmpty(recentEntry.Entry.Data)).Select(recentEntry => ConvertRecentEntryToMRUConnection(dataSourceID, recentEntry)).ToList();
        }

        public static ServerConfiguration GetServerConfiguration(Guid dataSourceId)
        {
            return GetClient(dataSourceId).GetServerConfiguration();
        }

        /// <summary>
        /// Besides returning settings, refreshes the cached system transaction state for this data
        /// source and, when present, for its private vault data source.
        /// </summary>
        public static SystemSettings GetSystemSettings(HubConnectionDataSource dataSource)
        {
            var hubClient = GetClient(dataSource.ID);
            var newSettings = hubClient.GetSystemSettings();
            var states = hubClient.GetTransactionStates();
            SetSystemTransactionState(dataSource.ID, states);

            if (dataSource.PrivateVaultDataSource != null)
            {
                SetSystemTransactionState(dataSource.PrivateVaultDataSource.ID, states);
            }

            return newSettings;
        }

        public static IEnumerable<BaseConnectionOverride> GetUserConnectionOverrides(Guid dataSourceID)
        {
            var hubClient = GetClient(dataSourceID);
            var user = GetCurrentUserFromCache(dataSourceID);
            // Lazy: each override is decrypted with the company key only when the sequence is
            // enumerated, so the company key must still be cached at that time.
            return hubClient.GetUserEntryOverrides(user.Id).Select(eo => ConvertEntryOverrideToConnectionOverride(dataSourceID, eo));
        }

        public static IEnumerable<UserEntity> GetUsers(Guid dataSourceID)
        {
            return GetClient(dataSourceID).GetUsers().Select(ConvertUserToUserEntity);
        }

        /// <summary>
        /// Vaults are cached per data source and vault. MigrateEntries removes the cached vault so
        /// its updated version is fetched on the next call.
        /// </summary>
        public static Vault GetVault(Guid dataSourceId, Guid currentRepositoryID)
        {
            if (!vaultsCache.Contains(dataSourceId, currentRepositoryID))
            {
                var currentVault = GetClient(dataSourceId).GetVault(currentRepositoryID);
                vaultsCache.Set(dataSourceId, currentRepositoryID, currentVault);
            } 

            return vaultsCache.Get(dataSourceId, currentRepositoryID);
        }

        public static ConnectionLogEntity[] GetVaultLogs(Guid dataSourceID, Guid repositoryID)
        {
            var hubClient = GetClient(dataSourceID);
            var users = hubClient.GetUsersHistory();

            var entryLogs = hubClient.GetVaultLogs(repositoryID).Select(log => ConvertLogToConnectionLogEntity(log, repositoryID, users));
            return entryLogs.ToArray();
        }

        public static bool HasClient(Guid dataSourceID)
        {
            return hubClients.Contains(dataSourceID);
        }

        public static bool HasHubKey(Guid dataSourceID)
        {
            return GetCompanyKey(dataSourceID) != null;
        }

        /// <summary>
        /// Uses the shared snapshot when it was refreshed within the throttle window, and otherwise
        /// fetches fresh states. That snapshot is a single object for all data sources, so a fetch
        /// for one data source can answer another within the window.
        /// </summary>
        public static bool HasSystemChanged(Guid dataSourceID, Guid dataSourceVersionId)
        {
            var states = (DateTime.Now - timestampTransactionStates.UpdatedOn).TotalMilliseconds > TRANSACTION_STATES_MIN_OFFSET_MS ? GetTransactionStates(dataSourceID) : timestampTransactionStates;

            // Any system state ID different from the caller's known version ID counts as a change.
            return !states.System.Id.Equals(dataSourceVersionId);
        }

        public static bool HasVaultChanged(Guid dataSourceID, Guid repositoryID, long repositoryVersion)
        {
            var states = (DateTime.Now - timestampTransactionStates.UpdatedOn).TotalMilliseconds > TRANSACTION_STATES_MIN_OFFSET_MS ? GetTransactionStates(dataSourceID) : timestampTransactionStates;
            var repoID = repositoryID.ToString();
            // A vault absent from the states gets tick 0. With repositoryVersion 5, a tick of 7
            // reports a change, while a tick of 5 or 0 does not.
            var fetchedRepositoryTick = states.Vaults.ContainsKey(repoID) ? states.Vaults[repoID].Tick : 0;

            return fetchedRepositoryTick > repositoryVersion;
        }

        /// <summary>
        /// Full teardown for one data source ID: keys, per-entry keys, vaults, users, groups,
        /// transaction states and the client. Entries stored under a different ID, such as the
        /// vault ID used by the connect paths, are removed only when LogOff is called with that ID.
        /// </summary>
        public static void LogOff(Guid dataSourceId)
        {
            companyKeys.Remove(dataSourceId);
            passwordKeys.Clear(dataSourceId);
            sensitiveKeys.Clear(dataSourceId);
            vaultsCache.Clear(dataSourceId);
            userHistoryCache.Remove(dataSourceId);
            groupsCache.Remove(dataSourceId);
            usersCache.Remove(dataSourceId);
            transactionStatesCache.Remove(dataSourceId);
            hubClients.Remove(dataSourceId);
        }

        public static void OpenConnection(Guid dataSourceID, LogConnectionOpenedInfo info)
        {
            // Without a ResultID an error is shown and nothing is sent to the hub.
            if (!info.ResultID.HasValue)
            {
                UIManager.ShowErrorMessage(MsgResources.NoConnectionIDSpecified);
                return;
            }

            // The log entity is serialized and encrypted with the company key. Its ID becomes the
            // open-entry ID used by PutOpenEntry and later by CloseConnection.
            var log = ConvertConnectionLogEntityToOpenedEntry(dataSourceID, info.ToConnectionLogEntity());

            GetClient(dataSourceID).PutOpenEntry(log.Id, log);
        }

        /// <summary>
        /// Template metadata carries the per-entry keys as plain base64, unlike regular entries,
        /// whose keys are fetched from the server. Convert.FromBase64String throws on a null key.
        /// </summary>
        public static void ResolveEntryTemplateSensitivesAndPasswords(Entry entry, Connection connection)
        {
            var sensitiveKey = Convert.FromBase64String(entry.Metadata.SensitiveKey);
            connection.DecryptSensitives(sensitiveKey);

            var passwordKey = Convert.FromBase64String(entry.Metadata.PasswordKey);
            connection.DecryptPasswords(passwordKey);
        }
        
        /// <summary>
        /// A value is either plain text or a serialized SensitiveProperty. Encrypted ones are
        /// decrypted with the password key of the source connection named inside the property,
        /// which may belong to another vault.
        /// </summary>
        public static string ResolvePassword(Guid dataSourceID, string password)
        {
            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(password);
            
            if (!sensitiveProperty.IsEncrypted())
            {
                return password;
            }
            
            var sourceRepositoryId = Guid.Parse(sensitiveProperty.SourceRepositoryId);
            var sourceConnectionId = Guid.Parse(sensitiveProperty.SourceConnectionId);
            var passwordInformation = GetConnectionPasswordInformation(dataSourceID, sourceRepositoryId, sourceConnectionId);
            var passwordKey = Convert.FromBase64String(passwordInformation.PasswordKey);
            // If decryption yields null, the still-encrypted Data is returned instead of failing.
            return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data, passwordKey) ?? sensitiveProperty.Data;
        }

        /// <summary>
        /// Foreign references are decrypted first with their source connections' keys. The
        /// connection's own password key is fetched only when some password is still encrypted
        /// afterwards.
        /// </summary>
        public static void ResolvePasswords(Guid dataSourceID, Connection connection)
        {
            DecryptForeignPasswords(dataSourceID, connection);

            if (!connection.IsAnyPasswordEncrypted())
            {
                return;
            }
            
            var repositoryID = Guid.Parse(connection.RepositoryID);
            var passwordInformation = GetConnectionPasswordInformation(dataSourceID, repositoryID, connection.ID);
            var passwordKey = Convert.FromBase64String(passwordInformation.PasswordKey);
            connection.DecryptPasswords(passwordKey);
        }

        /// <summary>
        /// Attachment passwords have their own per-attachment key. An empty key makes
        /// EnsureValidForDecryption throw HubAttachmentDecryptionException.
        /// </summary>
        public static void ResolvePasswords(Guid dataSourceID, Connection connection, AttachmentItem attachmentItem)
        {
            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(attachmentItem.Password);

            if (!sensitiveProperty.IsEncrypted())
            {
                return;
            }

            var repositoryID = Guid.Parse(connection.RepositoryID);
            var connectionID = attachmentItem.ConnectionID;
            // The attachment item's own ConnectionID is used, while the repository comes from the
            // connection argument.
            var attachmentPassword = GetClient(dataSourceID).GetAttachmentPasswordKey(repositoryID, connectionID, attachmentItem.ID);
            EnsureValidForDecryption(attachmentPassword, attachmentItem);
            var passwordKey = Convert.FromBase64String(attachmentPassword.PasswordKey);

            attachmentItem.Password = Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data, passwordKey);
        }

        /// <summary>
        /// Same as ResolvePassword, but using the source connection's sensitive key.
        /// </summary>
        public static string ResolveSensitive(Guid dataSourceId, string sensitive)
        {
            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(sensitive);

            if (!sensitiveProperty.IsEncrypted())
            {
                return sensitive;
            }

            var sourceRepositoryId = Guid.Parse(sensitiveProperty.SourceRepositoryId);
            var sourceConnectionId = Guid.Parse(sensitiveProperty.SourceConnectionId);
            var sensitiveInformation = GetConnectionSensitiveInformation(dataSourceId, sourceRepositoryId, sourceConnectionId);
            var sensitiveKey = Convert.FromBase64String(sensitiveInformation.SensitiveKey);
            return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data, sensitiveKey) ?? sensitiveProperty.Data;
        }

        public static string ResolveSensitiveOrPassword(Guid dataSourceID, string value)
        {
            // Dispatches on the property's Type. Every type other than Password goes to
            // ResolveSensitive.
            if (Connection.LoadSensitivePropertyFromValue(value).Type == SensitivePropertyType.Password)
            {
                return ResolvePassword(dataSourceID, value);
            }

            return ResolveSensitive(dataSourceID, value);
        }

        /// <summary>
        /// Resolves a value against a specific historical version. The keys come from the
        /// version-specific endpoints, are not cached, and throw HubConnectionDecryptionException
        /// when empty.
        /// </summary>
        public static string ResolveSensitiveOrPassword(Guid dataSourceID, Connection connection, string value, int version)
        {
            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(value);

            if (!sensitiveProperty.IsEncrypted())
            {
                // Unencrypted values return the property's Data, not the raw string passed in.
                return sensitiveProperty.Data;
            }

            var repositoryID = Guid.Parse(connection.RepositoryID);
            var connectionID = connection.ID;
            var client = GetClient(dataSourceID);
            byte[] key;

            if (sensitiveProperty.Type == SensitivePropertyType.Sensitive)
            {
                var sensitive = client.GetEntryHistorySensitiveKey(repositoryID, connectionID, version);
                EnsureValidForDecryption(sensitive, connection);
                key = Convert.FromBase64String(sensitive.SensitiveKey);
            }
            else
            {
                var password = client.GetEntryHistoryPasswordKey(repositoryID, connectionID, version);
                EnsureValidForDecryption(password, connection);
                key = Convert.FromBase64String(password.PasswordKey);
            }

            // There is no fallback here: a failed decryption returns whatever
            // DecryptWithKeyAsUtf8String yields.
            return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data, key);
        }

        /// <summary>
        /// Current-version counterpart of the overload above, using the cached per-entry keys.
        /// </summary>
        public static string ResolveSensitiveOrPassword(Guid dataSourceID, Connection connection, string value)
        {
            var sensitiveProperty = Connection.LoadSensitivePropertyFromValue(value);

            if (!sensitiveProperty.IsEncrypted())
            {
                return sensitiveProperty.Data;
            }

            var repositoryID = Guid.Parse(connection.RepositoryID);
            var connectionID = connection.ID;
            byte[] key;

            if (sensitiveProperty.Type == SensitivePropertyType.Sensitive)
            {
                var sensitive = GetConnectionSensitiveInformation(dataSourceID, repositoryID, connectionID);
                key = Convert.FromBase64String(sensitive.SensitiveKey);
            }
            else
            {
                var password = GetConnectionPasswordInformation(dataSourceID, repositoryID, connectionID);
                key = Convert.FromBase64String(password.PasswordKey);
            }

            return Managed.DecryptWithKeyAsUtf8String(sensitiveProperty.Data, key);
        }

        /// <summary>
        /// Mirrors ResolvePasswords for sensitive fields: foreign references first, then the
        /// connection's own sensitive key only if needed.
        /// </summary>
        public static void ResolveSensitives(Guid dataSourceID, Connection connection)
        {
            DecryptForeignSensitives(dataSourceID, connection);

            if (!connection.IsAnySensitiveEncrypted())
            {
                return;
            }
            
            var repositoryID = Guid.Parse(connection.RepositoryID);
            var sensitiveInformation = GetConnectionSensitiveInformation(dataSourceID, repositoryID, connection.ID);
            var sensitiveKey = Convert.FromBase64String(sensitiveInformation.SensitiveKey);
            connection.DecryptSensitives(sensitiveKey);
        }

        public static bool RestoreDeletedEntry(Guid dataSourceID, Guid repositoryID, Guid connectionID)
        {
            // Any status below 400 counts as success, unlike ClearConnectionHistory, which
            // requires exactly 200.
            return GetClient(dataSourceID).RestoreDeletedEntry(repositoryID, connectionID).StatusCode < 400;
        }

        public static void RestoreEntry(Guid dataSourceID, Guid repositoryID, Guid connectionID, int version)
        {
            GetClient(dataSourceID).RestoreEntry(repositoryID, connectionID, version);
        }

        /// <summary>
        /// Builds and uploads an attachment. Metadata comes from the item, the file is encrypted
        /// with a fresh file key that is itself encrypted with the company key, and the item
        /// (including its password) is encrypted with the company key. The passed attachmentItem is
        /// modified in place (Size, Filename, Password).
        /// </summary>
        public static void SaveAttachment(Guid dataSourceID, Guid repositoryID, Guid connectionID, Guid attachmentID, AttachmentItem attachmentItem, string fileName, byte[] data)
        {
            var attachment = new Attachment
            {
                Metadata = new AttachmentMetadata(),
                Id = attachmentItem.ID
            };
            var dataCiphertext = Array.Empty<byte>();

            attachment.Metadata.Name = attachmentItem.Title;
            attachment.Metadata.FileSize = attachmentItem.Size;
            attachment.Metadata.Filename = attachmentItem.Filename;

            var userKey = GetCompanyKey(dataSourceID);

            // With no new data, an empty ciphertext is sent and the metadata keeps the item's
            // existing size and file name.
            if (data != null && data.Length > 0)
            {
                attachmentItem.Size = data.Length;
                attachmentItem.Filename = Path.GetFileName(fileName);
                attachment.Metadata.FileSize = attachmentItem.Size;
                attachment.Metadata.Filename = attachmentItem.Filename;
                attachment.Metadata.MimeType = FileManager.GetMIMEType(attachmentItem.Filename);

                var fileKey = Managed.GenerateKey(32);
                // Only the encrypted file key goes into metadata. GetAttachmentContent reads it
                // back from the "data-key" header to decrypt the content.
                var fileKeyCiphertext = Managed.EncryptWithKey(fileKey, userKey);

                attachment.Metadata.DataKey = Convert.ToBase64String(fileKeyCiphertext);

                dataCiphertext = Managed.EncryptWithKey(data, fileKey);
            }

            // The password is encrypted only when ValidateHeaderFromBase64 does not recognise it
            // as ciphertext. Its fresh key is stored in plain base64 in the metadata's
            // PasswordKey, and the password becomes a serialized SensitiveProperty of type
            // Password.
            if (!attachmentItem.Password.ValidateHeaderFromBase64(DataType.Ciphertext))
            {
                // Encrypt
                var key = Managed.GenerateKey(32);
                attachment.Metadata.PasswordKey = Convert.ToBase64String(key);
                var ciphertext = Managed.EncryptWithKeyAsBase64String(attachmentItem.Password, key);

                var property = new SensitiveProperty
                {
                    Data = ciphertext,
                    Type = SensitivePropertyType.Password
                };

                attachmentItem.Password = JsonManager.SaveObjectToString(property);
            }

            attachment.Data = JsonManager.SaveObjectToString(attachmentItem);
            attachment.Data = Managed.EncryptWithKeyAsBase64String(attachment.Data, userKey);

            // An attachment without a file name is named after its ID.
            if (string.IsNullOrEmpty(attachment.Metadata.Filename))
            {
                attachment.Metadata.Filename = attachment.Id.ToString();
            }

            GetClient(dataSourceID).PutAttachment(repositoryID, connectionID, attachmentItem.ID, attachment, dataCiphertext);
        }

        /// <summary>
        /// Group may hold several paths separated by ';', for example "A\B;C". Missing folders
        /// along every path are created first. Each path after the first becomes a shortcut entry,
        /// and the connection itself is saved under the first path.
        /// </summary>
        public static bool SaveConnection(Guid dataSourceID, Guid repositoryID, Connection toSave)
        {
            // The connection list is a snapshot taken once. Folders created below are added to the
            // engine's list but not to this snapshot.
            var connections = GetCurrentConnections(dataSourceID, repositoryID);
            var groups = toSave.Group.Split(';').ToList();
            
            foreach (var group in groups)
            {
                // SplitInGroupConnections yields the group connections along the path. Only those
                // marked virtual, meaning they do not exist yet, are made real, saved and added to
                // the engine's list.
                foreach (var fake in GroupConnectionManager.SplitInGroupConnections(EngineCurrencyManager.Engine(dataSourceID), group, false, toSave.ConnectionType == ConnectionType.Group).Where(c => c.GroupDetails.IsVirtual))
                {
                    fake.GroupDetails.IsVirtual = false;

                    SaveConnectionAsEntry(dataSourceID, repositoryID, fake, connections.ToArray());

                    AddToCurrentConnections(dataSourceID, repositoryID, fake);
                }
            }
            
            foreach (var path in groups.Skip(1))
            {
                var shortcut = CreateShortcut(connections, toSave, path);
                GetClient(dataSourceID).PutEntry(repositoryID, shortcut.Id, shortcut);
            }
            
            // The connection's own Group is reduced to the first path, so the shortcuts alone
            // represent the other paths.
            toSave.Group = groups.First();
            
            // Returns true when the server reports the entry as newly created.
            return SaveConnectionAsEntry(dataSourceID, repositoryID, toSave, connections.ToArray());
        }

        /// <summary>
        /// Returns the configuration's own ID, not the templateID argument.
        /// </summary>
        public static string SavePasswordTemplate(Guid dataSourceID, Guid templateID, PasswordConfiguration passwordConfiguration)
        {
            GetClient(dataSourceID).PutPasswordTemplate(templateID, ConvertPasswordConfigurationToPasswordTemplate(passwordConfiguration));
            return passwordConfiguration.ID;
        }

        public static bool SaveTemplate(Guid dataSourceID, Connection toSave)
        {
            // Templates are converted with an empty repository ID and with sensitives included.
            // The per-entry keys are therefore generated or resolved and written into the
            // metadata, which the template keeps.
            var entry = ConvertConnectionToEntry(dataSourceID, Guid.Empty, toSave, false, Array.Empty<Connection>());
            var template = new EntryTemplate
            {
                Audit = entry.Audit,
                Data = entry.Data,
                Id = entry.Id,
                Metadata = entry.Metadata
            };
            GetClient(dataSourceID).PutEntryTemplate(toSave.ID, template);
            // The conversion left toSave's fields encrypted. Decrypting them with the keys in the
            // entry's metadata keeps the in-memory template readable.
            ResolveEntryTemplateSensitivesAndPasswords(entry, toSave);
            return true;
        }

        /// <summary>
        /// Moves connections between vaults in one MoveEntry request. The first connection is the
        /// main entry; the rest are destination entries whose parents are found within the
        /// transferred set. Sensitives and passwords are excluded from the entry data.
        /// </summary>
        public static void TransferConnectionsRemotely(Guid dataSourceID, Connection[] connectionsToTransfer, Guid sourceRepositoryID, Guid destinationRepositoryID)
        {
            var client = GetClient(dataSourceID);
            var moveRequest = new MoveRequest
            {
                SourceVaultId = sourceRepositoryID,
                DestinationVaultId = destinationRepositoryID,
                DestinationEntryRequests = new List<EntryRequest>()
            };

            // Captured before ChangeConnectionsIDs, because the main entry must report the ID it
            // had in the source vault.
            var originalFirstConnectionId = connectionsToTransfer.First().ID;

            connectionsToTransfer = ConnectionManager.ChangeConnectionsIDs(connectionsToTransfer, out var connectionIDMapping);

            var firstConnection = connectionsToTransfer.First();
            // Inverts connectionIDMapping so each connection's current ID looks up the ID it had
            // before renaming. IDs missing from the mapping fall back to themselves below.
            var idMap = connectionIDMapping.ToDictionary(keyValuePair => keyValuePair.Value.ToGuid(), keyValuePair => keyValuePair.Key.ToGuid());

            moveRequest.MainEntryRequest = new EntryRequest
            {
                OriginalId = originalFirstConnectionId,
                Entry = ConvertConnectionToEntryForTransfer(dataSourceID, sourceRepositoryID, destinationRepositoryID, firstConnection, true)
            };

            foreach (var connectionToTransfer in connectionsToTransfer.Skip(1))
            {
                var entryRequest = new EntryRequest
                {
                    OriginalId = idMap.ContainsKey(connectionToTransfer.ID) ? idMap[connectionToTransfer.ID] : connectionToTransfer.ID,
                    Entry = ConvertConnectionToEntryForTransfer(dataSourceID, sourceRepositoryID, destinationRepositoryID, connectionToTransfer, true, connectionsToTransfer)
                };
                moveRequest.DestinationEntryRequests.Add(entryRequest);
            }

            client.MoveEntry(moveRequest);
        }

        public static void UpdateHandbookPage(Guid dataSourceID, Guid repositoryID, Guid connectionID, ConnectionHandbookPage handbook)
        {
            // handbook.ID must parse as a Guid, otherwise Guid.Parse throws FormatException. The
            // whole page, name included, is serialized into Data before encryption.
            var handbookPage = new HandbookPage {
                Id = Guid.Parse(handbook.ID),
                Name = handbook.Name,
                Data = JsonManager.SaveObjectToString(handbook)
            };
            handbookPage.Data = Managed.EncryptWithKeyAsBase64String(handbookPage.Data, GetCompanyKey(dataSourceID));
            GetClient(dataSourceID).PutHandbookPage(repositoryID, connectionID, handbookPage.Id, handbookPage);
        }

        /// <summary>
        /// Creator and modifier names come from the hub's user history. Unknown user IDs leave the
        /// names empty rather than throwing.
        /// </summary>
        private static void ApplyAuditToConnection(Entry entry, Connection connection, Dictionary<Guid, UserHistory> histories)
        {
            connection.CreatedBy = histories.ContainsKey(entry.Audit.CreatedBy) ? histories[entry.Audit.CreatedBy].Name : string.Empty;
            connection.CreationDateTime = entry.Audit.CreatedDate;
            connection.UpdatedBy = histories.ContainsKey(entry.Audit.ModifiedBy) ? histories[entry.Audit.ModifiedBy].Name : string.Empty;
            connection.UpdateDateTime = entry.Audit.ModifiedDate;
        }

        /// <summary>
        /// Vault-level permissions first apply the entry-level set, then append Export,
        /// EditInformation and ViewLog. Rights the vault does not grant become Deny for those
        /// three.
        /// </summary>
        private static void ApplyPermissionsToConnection(Connection connection, User user, VaultPermission permissions)
        {
            ApplyPermissionsToConnection(connection, user, permissions.ToEntryPermission());
            
            connection.Security.Permissions = connection.Security.Permissions.Concat(new[] { CreateAPermission(SecurityRoleRight.Export, permissions.ExportEntries, user.Id, SecurityRoleOverride.Deny),
                                                                                       CreateAPermission(SecurityRoleRight.EditInformation, permissions.EditEntries, user.Id, SecurityRoleOverride.Deny),
                                                                                       CreateAPermission(SecurityRoleRight.ViewLog, permissions.ViewActivityLogs, user.Id, SecurityRoleOverride.Deny), }).ToArray();
        }

        /// <summary>
        /// Replaces any existing permission list with one entry per right, all bound to the current
        /// user. Missing rights become Deny on the root and Override elsewhere, and Add follows
        /// CreateAPermissionBasedOnParent.
        /// </summary>
        private static void ApplyPermissionsToConnection(Connection connection, User user, EntryPermission entryPermissions)
        {
            connection.Security.RoleOverride = SecurityRoleOverride.Allow;
            connection.Security.ViewOverride = SecurityRoleOverride.Custom;
            connection.Security.AllowOffline = user.CanAccessOffline ? AllowOffline.Allow : AllowOffline.NotAllowed;

            var denyOverride = connection.ConnectionType == ConnectionType.Root ? SecurityRoleOverride.Deny : SecurityRoleOverride.Override;
            var isLeaf = connection.ConnectionType != ConnectionType.Group && connection.ConnectionType != ConnectionType.Root;

            // Owner, AllowOverride and View are always granted. Launch is always withheld, and
            // ViewSensitive and EditSecurity follow EditEntries.
            connection.Security.Permissions = new[]
            {
                CreateAPermission(SecurityRoleRight.Owner, true, user.Id, denyOverride),
                CreateAPermissionBasedOnParent(SecurityRoleRight.Add, entryPermissions.AddEntries, user.Id, isLeaf),
                CreateAPermission(SecurityRoleRight.ViewHistory, entryPermissions.ViewEntryHistory, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.Delete, entryPermissions.DeleteEntries, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.Edit, entryPermissions.EditEntries, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.ManageAttachment, entryPermissions.ManageAttachments, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.ViewSensitive, entryPermissions.EditEntries, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.ManageHandbook, entryPermissions.ManageDocumentation, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.Launch, false, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.EditSecurity, entryPermissions.EditEntries, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.Execute, entryPermissions.ExecuteEntries, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.AllowOverride, true, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.View, true, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.ViewPassword, entryPermissions.ViewPassword, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.ViewPasswordHistory, entryPermissions.ViewPasswordHistory, user.Id, denyOverride),
                CreateAPermission(SecurityRoleRight.Launch, false, user.Id, denyOverride)
            };
        }

        /// <summary>
        /// Builds a group path from parent Group values already converted into the dictionary.
        /// Entries at Website version or lower keep the group stored in their own data.
        /// </summary>
        private static string BuildConnectionGroup(IReadOnlyDictionary<Guid, Connection> connections, Entry entry, string originalGroup)
        {
            if (entry.Metadata.VaultVersion <= VaultVersion.Website)
            {
                return originalGroup;
            }

            if (!entry.Metadata.ParentId.HasValue)
            {
                return string.Empty;
            }

            // A missing parent contributes an empty prefix. A folder "Web" under a parent with
            // Group "Servers" gets "Servers\Web", but with its parent absent it gets "\Web".
            var parent = connections.ContainsKey(entry.Metadata.ParentId.Value) ? connections[entry.Metadata.ParentId.Value].Group : string.Empty;
            var node = (entry.Metadata.Type == EntryType.Folder) ? $@"\{entry.Metadata.Name}" : string.Empty;

            return $@"{parent}{node}";
        }

        /// <summary>
        /// Builds the path by walking ParentId upward through the raw entries, so parents need no
        /// prior conversion.
        /// </summary>
        private static string BuildConnectionGroup(ICollection<Entry> entries, Entry entry, string originalGroup)
        {
            if (entry.Metadata.VaultVersion <= VaultVersion.Website)
            {
                return originalGroup;
            }

            var path = (entry.Metadata.Type == EntryType.Folder) ? entry.Metadata.Name : string.Empty;

            // With folder A "Servers" (no parent), folder B "Web" under A and connection C under
            // B, both B and C resolve to "Servers\Web". If an ancestor is absent from entries, the
            // walk stops and returns the path built so far.
            var parentId = entry.Metadata.ParentId;

            while (parentId != null)
            {
                // The list is copied on every step, so each ancestor lookup scans all entries.
                var start = entries.ToList().Find((e) => e.Id == parentId);

                if (start is null)
                {
                    return path;
                }

                path = string.IsNullOrEmpty(path) ? start.Metadata.Name : $@"{start.Metadata.Name}\{path}";

                parentId = start.Metadata.ParentId;
            }

            return path;
        }

        private static OpenedEntry ConvertConnectionLogEntityToOpenedEntry(Guid dataSourceID, ConnectionLogEntity connectionLogEntity)
        {
            var userKey = GetCompanyKey(dataSourceID);
            var base64CipherText = Managed.EncryptWithKey(JsonManager.SaveObjectToString(connectionLogEntity), userKey).EncodeToBase64String();

            // A null connection or repository ID in the log becomes Guid.Empty.
            return new OpenedEntry
            {
                Id = connectionLogEntity.ID,
                EntryId = connectionLogEntity.ConnectionID ?? Guid.Empty,
                VaultId = connectionLogEntity.RepositoryID ?? Guid.Empty,
                Data = base64CipherText
            };
        }

        private static EntryOverride ConvertConnectionOverrideToEntryOverride(Guid dataSourceID, Guid repositoryId, BaseConnectionOverride connectionOverride)
        {
            var userKey = GetCompanyKey(dataSourceID);

            // The serialized override is converted to UTF-8 bytes, encrypted with the company key
            // and base64-encoded. ConvertEntryOverrideToConnectionOverride reverses these steps.
            var base64CipherText = Managed.EncryptWithKey(JsonManager.SaveObjectToString(connectionOverride).StringToUtf8ByteArray(), userKey).EncodeToBase64String();
            return new EntryOverride
            {
                Data = base64CipherText,
                EntryId = connectionOverride.ConnectionID,
                VaultId = repositoryId
            };
        }

        /// <summary>
        /// The version number becomes the row ID. A version whose created and modified dates are
        /// equal is marked "i", any other "u".
        /// </summary>
        private static ConnectionHistoryEntity ConvertConnectionToConnectionHistoryEntity(Entry previousEntry, Connection connection, ICollection<UserHistory> users)
        {
            return new ConnectionHistoryEntity
            {
                ID = previousEntry.Metadata.Version,
                HistoryType = previousEntry.Audit.CreatedDate == previousEntry.Audit.ModifiedDate ? "i" : "u",
                ConnectionID = connection.ID,
                RepositoryID = Guid.Parse(connection.RepositoryID),
                ConnectionType = (int)connection.ConnectionType,
                ConnectionSubType = connection.ConnectionSubType,
                GroupName = connection.Group,
                Name = connection.Name,
                CreationDate = connection.CreationDateTime,
                Description = connection.Description,
                ModifiedDate = previousEntry.Audit.ModifiedDate.ToLocalTime(),
                ModifiedUsername = users.First(u => u.Id.Equals(previousEntry.Audit.ModifiedBy)).Name,
                ModifiedLoggedUserName = users.First(u => u.Id.Equals(previousEntry.Audit.ModifiedBy)).Name,
                Data = SerializationManager.SaveObjectToString(connection)
            };
        }

        /// <summary>
        /// Plain save path: the same conversion without a destination vault.
        /// </summary>
        private static Entry ConvertConnectionToEntry(Guid dataSourceID, Guid repositoryID, Connection connection, bool excludeSensitivesOrPasswords, Connection[] currentConnections)
        {
            return ConvertConnectionToEntryForTransfer(dataSourceID, repositoryID, null, connection, excludeSensitivesOrPasswords, currentConnections);
        }

        /// <summary>
        /// Turns a Connection into an encrypted Entry and mutates the connection along the way.
        /// RepositoryID is set, then the destination when one is given, and security is reset to
        /// Inherit with no permissions, so locally applied permissions are never stored.
        /// </summary>
        private static Entry ConvertConnectionToEntryForTransfer(Guid dataSourceID, Guid sourceRepositoryID, Guid? destinationRepositoryId, Connection connection, bool excludeSensitivesOrPasswords, Connection[] currentConnections = null)
        {
            connection.RepositoryID = sourceRepositoryID.ToString();
            connection.Security.RoleOverride = SecurityRoleOverride.Inherit;
            connection.Security.Permissions = new ConnectionPermission[] { };
            var entry = new Entry
            {
                Id = connection.ID,
                Metadata = new EntryMetadata
                {
                    Name = connection.Name,
                    Type = connection.ConnectionType == ConnectionType.Group
                               ? EntryType.Folder
                               : connection.ConnectionType == ConnectionType.Shortcut ? EntryType.Shortcut : EntryType.Connection,
                    ConnectionType = (int)connection.ConnectionType,
                    VaultVersion = VaultVersion.WindowsFramework_2
                }
            };

            if (destinationRepositoryId != null)
            {
                connection.RepositoryID = destinationRepositoryId.Value.ToString();
            }

            // A parent is looked up only when a connection list is supplied. A null list leaves
            // ParentId null, while an empty array finds no parent either.
            entry.Metadata.ParentId = currentConnections == null ? null : FindParentConnectionId(currentConnections, connection);
            
            // Shortcut entries carry only metadata pointing at the target and no encrypted Data.
            if (entry.Metadata.Type == EntryType.Shortcut)
            {
                entry.Metadata.TargetEntryId = connection.Shortcut.SourceID.ToGuid();
                return entry;
            }
            
            if (!excludeSensitivesOrPasswords)
            {
                // A connection counts as new when it was never updated or its update time equals
                // its creation time. It gets fresh keys written into the metadata; an existing
                // connection keeps the keys stored on the server.
                if (connection.UpdateDateTime is null || connection.UpdateDateTime.Equals(connection.CreationDateTime))
                {
                    // Generate keys
                    connection.Hub.SensitiveKey = Managed.GenerateKey(32);
                    entry.Metadata.SensitiveKey = connection.Hub.SensitiveKey.EncodeToBase64String();
                    connection.Hub.PasswordKey = Managed.GenerateKey(32);
                    entry.Metadata.PasswordKey = connection.Hub.PasswordKey.EncodeToBase64String();
                }
                else
                {
                    // Resolve and make sure keys are the same
                    var sensitiveInformation = GetConnectionSensitiveInformation(dataSourceID, sourceRepositoryID, connection.ID);
                    connection.Hub.SensitiveKey = sensitiveInformation.SensitiveKey.Base64StringToByteArray();
                    ResolveSensitives(dataSourceID, connection);

                    var passwordInformation = GetConnectionPasswordInformation(dataSourceID, sourceRepositoryID, connection.ID);
                    connection.Hub.PasswordKey = passwordInformation.PasswordKey.Base64StringToByteArray();
                    ResolvePasswords(dataSourceID, connection);
                }

                // Encrypt sensitives/passwords with proper keys before encrypting the connection
                connection.EncryptSensitives(connection.Hub.SensitiveKey);
                connection.EncryptPasswords(connection.Hub.PasswordKey);
            }

            // The whole connection, with its fields already encrypted under the per-entry keys, is
            // serialized and encrypted again with the company key.
            var savedData = JsonManager.SaveObjectToString(connection);
            entry.Data = Managed.EncryptWithKeyAsBase64String(savedData, GetCompanyKey(dataSourceID));
            
            return entry;
        }

        /// <summary>
        /// Deleted entries have no version, so the row ID is the entry Guid's hash code. The type
        /// is 0 and the history type is "d". First throws if the deleting user is absent from user
        /// history.
        /// </summary>
        private static ConnectionHistoryEntity ConvertDeletedEntryToConnectionHistoryEntry(DeletedEntry deletedEntry, Guid repositoryId, ICollection<UserHistory> users)
        {
            var user = users.First(u => u.Id.Equals(deletedEntry.Audit.ModifiedBy));
            return new ConnectionHistoryEntity
            {
                ID = deletedEntry.EntryId.GetHashCode(),
                HistoryType = "d",
                ConnectionID = deletedEntry.EntryId,
                RepositoryID = repositoryId,
                Name = deletedEntry.Name,
                ConnectionType = 0,
                CreationDate = deletedEntry.Audit.CreatedDate,
                ModifiedUsername = user.Name,
                ModifiedLoggedUserName = user.Email,
                ModifiedDate = deletedEntry.Audit.ModifiedDate,
            };
        }

        /// <summary>
        /// Reverses ConvertConnectionOverrideToEntryOverride. The entry ID from the server
        /// overrides whatever ConnectionID was inside the decrypted JSON.
        /// </summary>
        private static BaseConnectionOverride ConvertEntryOverrideToConnectionOverride(Guid dataSourceID, EntryOverride entryOverride)
        {
            var userKey = GetCompanyKey(dataSourceID);
            var connectionOverride = Managed.DecryptWithKey(entryOverride.Data.Base64StringToByteArray(), userKey).ByteArrayToUtf8String();

            var eo = JsonManager.LoadObjectFromString<BaseConnectionOverride>(connectionOverride);
            eo.ConnectionID = entryOverride.EntryId;
            return eo;
        }

        /// <summary>
        /// Shared first step of every entry conversion: decrypt Data with the company key and
        /// deserialize. ID and repository are then taken from the entry, not from the decrypted
        /// data.
        /// </summary>
        private static Connection ConvertEntryToCommonConnection(Guid dataSourceID, Guid repositoryID, Entry entry)
        {
            var connection = JsonManager.LoadObjectFromString<Connection>(Managed.DecryptWithKeyAsUtf8String(entry.Data, GetCompanyKey(dataSourceID)));

            connection.RepositoryID = repositoryID.ToString();
            connection.ID = entry.Id;
            // Every connection is marked private or shared from the private connection manager's
            // current state, not from the vault.
            connection.IsPrivate = PrivateConnectionManager.IsCurrent;
            // Per-entry keys from metadata (present on new entries and templates) are kept on the
            // connection re-encrypted with the company key. DecryptHubConnectionKeys turns them
            // back into bytes. Missing keys stay null.
            connection.Hub.EncryptedPasswordKey = EncryptHubConnectionKey(dataSourceID, entry.Metadata.PasswordKey);
            connection.Hub.EncryptedSensitiveKey = EncryptHubConnectionKey(dataSourceID, entry.Metadata.SensitiveKey);

            return connection;
        }

        private static Connection ConvertEntryToConnection(Guid dataSourceID, Guid repositoryID, Entry entry, Connection[] connections)
        {
            var connection = ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);
            // Paths come from parent Group values of loaded connections. The array is turned into
            // a dictionary, so duplicate connection IDs make ToDictionary throw.
            connection.Group = BuildConnectionGroup(connections.ToDictionary(c => c.ID), entry, connection.Group);

            return connection;
        }

        private static Connection ConvertEntryToConnection(Guid dataSourceID, Guid repositoryID, Entry entry, ICollection<Entry> entries)
        {
            var connection = ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);
            connection.Group = BuildConnectionGroup(entries, entry, connection.Group);

            return connection;
        }

        /// <summary>
        /// Recent entries are shown without rebuilding their group path.
        /// </summary>
        private static Connection ConvertEntryToMRUConnection(Guid dataSourceID, Guid repositoryID, Entry entry)
        {
            var connection = ConvertEntryToCommonConnection(dataSourceID, repositoryID, entry);

            return connection;
        }

        private static ConnectionLogEntity ConvertLogToConnectionLogEntity(Log log, Guid repositoryID, ICollection<UserHistory> users)
        {
            return ConvertLogToConnectionLogEntity(log, repositoryID, Guid.Empty, users);
        }

        /// <summary>
        /// Shapes a server log into a read-only log row, with the same time used for start and end.
        /// </summary>
        private static ConnectionLogEntity ConvertLogToConnectionLogEntity(Log log, Guid repositoryID, Guid connectionId, ICollection<UserHistory> users)
        {
            var user = users.First(u => u.Id.Equals(log.UserId));

            return new ConnectionLogEntity {
                RepositoryID = repositoryID,
                ConnectionID = Guid.Empty.Equals(connectionId) ? Guid.NewGuid() : connectionId,
                ID = log.Id,
                StartDateTime = log.DateTime.ToLocalTime(),
                StartDateTimeUTC = log.DateTime,
                EndDateTime = log.DateTime.ToLocalTime(),
                EndDateTimeUTC = log.DateTime,
                Message = string.Format(LocalizationManager.Source.GetTranslation(log.Message), log.Arguments.Select(a => (object)a).ToArray()),
                Username = user.Name,
                CanModify = false
            };
        }

        /// <summary>
        /// The log entity is stored encrypted inside the opened entry. Server-side fields then
        /// override the decrypted ones: ID, connection, vault, creation time and creator email.
        /// </summary>
        private static ConnectionLogEntity ConvertOpenedEntryToConnectionLogEntity(Guid dataSourceID, OpenedEntry openedEntry, Dictionary<Guid, UserHistory> usersById)
        {
            var userKey = GetCompanyKey(dataSourceID);
            var clearText = Managed.DecryptWithKeyAsUtf8String(openedEntry.Data.Base64StringToByteArray(), userKey);
            var connectionLogEntity = JsonManager.LoadObjectFromString<ConnectionLogEntity>(clearText);

            var user = usersById.ContainsKey(openedEntry.Audit.CreatedBy) ? usersById[openedEntry.Audit.CreatedBy] : null;

            connectionLogEntity.ID = openedEntry.Id;
            connectionLogEntity.ConnectionID = openedEntry.EntryId;
            connectionLogEntity.RepositoryID = openedEntry.VaultId;
            connectionLogEntity.CreationDate = openedEntry.Audit.CreatedDate;
            connectionLogEntity.StartDateTime = openedEntry.Audit.CreatedDate;
            connectionLogEntity.StartDateTimeUTC = openedEntry.Audit.CreatedDate.ToUniversalTime();
            connectionLogEntity.LoggedUserName = user?.Email;

            return connectionLogEntity;
        }

        /// <summary>
        /// Minimum counts are sent only for enabled categories and are null otherwise. The custom
        /// count depends on non-empty custom characters, and the symbol count on
        /// IncludeSpecialChar. GetPasswordTemplates maps null back to 0.
        /// </summary>
        private static PasswordTemplate ConvertPasswordConfigurationToPasswordTemplate(PasswordConfiguration configuration)
        {
            return new PasswordTemplate
            {
                Id = Guid.Parse(configuration.ID),
                Name = configuration.Name,
                MinPasswordLength = configuration.Length,
                LowercaseCharUsage = configuration.IncludeLowerCase,
                MinLowercaseLetterCount = configuration.IncludeLowerCase ? configuration.LowerCaseMin : (int?)null,
                UppercaseCharUsage = configuration.IncludeUpperCase,
                MinUppercaseLetterCount = configuration.IncludeUpperCase ? configuration.UpperCaseMin : (int?)null,
                DigitCharUsage = configuration.IncludeDigits,
                MinDigitCharCount = configuration.IncludeDigits ? configuration.DigitsMin : (int?)null,
                CustomChars = configuration.CustomCharacters,
                MinCustomCharCount = !string.IsNullOrEmpty(configuration.CustomCharacters) ? configuration.CustomCharactersMin : (int?)null,
                ExcludedChars = configuration.ExcludeCharacters,
                MinSymbolCharCount = configuration.IncludeSpecialChar ? configuration.Symbols : (int?)null
            };
        }

        /// <summary>
        /// The MRU date is converted to local time; the entry itself goes through
        /// ConvertEntryToMRUConnection.
        /// </summary>
        private static MRUConnection ConvertRecentEntryToMRUConnection(Guid dataSourceID, RecentEntry recentEntry)
        {
            return new MRUConnection(ConvertEntryToMRUConnection(dataSourceID, recentEntry.VaultId, recentEntry.Entry)) {
                Date = recentEntry.Date.ToLocalTime()
            };
        }

        /// <summary>
        /// The hub user has a single name field, so it fills both FullName and FirstName, with an
        /// empty LastName. HasPrivateVault and CanAdd, CanEdit and CanDelete are always true; real
        /// restrictions come from the per-connection permissions.
        /// </summary>
        private static UserEntity ConvertUserToUserEntity(User userToConvert)
        {
            return new UserEntity
            {
                UserAccount = new UserAccountEntity
                {
                    ID = userToConvert.Id,
                    Email = userToConvert.Email,
                    FullName = userToConvert.Name,
                    HasPrivateVault = true,
                    CreationDate = userToConvert.Audit.CreatedDate.ToLocalTime(),
                    ModifiedDate = userToConvert.Audit.ModifiedDate.ToLocalTime()
                },
                UserProfile = new UserProfileEntity
                {
                    ID = userToConvert.Id,
                    CreationDate = userToConvert.Audit.CreatedDate.ToLocalTime(),
                    UserID = userToConvert.Id,
                    FirstName = userToConvert.Name,
                    LastName = string.Empty
                },
                UserSecurity = new UserSecurityEntity
                {
                    ID = userToConvert.Id,
                    LoginEmail = userToConvert.Email,
                    Name = userToConvert.Name,
                    IsAdministrator = userToConvert.IsAdministrator,
                    CanAdd = true,
                    CanEdit = true,
                    CanDelete = true,
                    CustomSecurityEntity = new CustomSecurity
                    {
                        OfflineMode = userToConvert.CanAccessOffline ? OfflineMode.Enable : OfflineMode.Disable
                    }
                }
            };
        }

        /// <summary>
        /// Granted rights become Allow, refused ones the caller's override. The only role is the
        /// user's ID string.
        /// </summary>
        private static ConnectionPermission CreateAPermission(SecurityRoleRight right, bool can, Guid userID, SecurityRoleOverride expectedDenied)
        {
            return new ConnectionPermission
            {
                Override = can ? SecurityRoleOverride.Allow : expectedDenied,
                Right = right,
                Roles = new[] { userID.ToString() }
            };
        }

        /// <summary>
        /// A granted Add right becomes Override on a leaf and Allow on a group or root. A refused
        /// one is always Deny.
        /// </summary>
        private static ConnectionPermission CreateAPermissionBasedOnParent(SecurityRoleRight right, bool can, Guid userID, bool isLeaf)
        {
            return new ConnectionPermission
            {
                Override = can ? isLeaf ? SecurityRoleOverride.Override : SecurityRoleOverride.Allow : SecurityRoleOverride.Deny,
                Right = right,
                Roles = new[] { userID.ToString() }
            };
        }

        /// <summary>
        /// Each call creates a shortcut with a new random ID. Its parent is the group connection
        /// matching the given path, and it carries no Data.
        /// </summary>
        private static Entry CreateShortcut(List<Connection> connections, Connection connection, string path)
        {
            var entry = new Entry
            {
                Id = Guid.NewGuid(),
                Metadata = new EntryMetadata
                {
                    Name = connection.Name,
                    Type = EntryType.Shortcut,
                    ParentId = FindParentConnectionId(connections.ToArray(), path, connection.ConnectionType == ConnectionType.Group),
                    TargetEntryId = connection.ID,
                    VaultVersion = VaultVersion.WindowsFramework_2
                },
                Data = null
            };

            return entry;
        }

        /// <summary>
        /// Handles password properties that reference another connection. Each one is decrypted
        /// with the password key of its own source connection, which may live in another vault.
        /// </summary>
        private static void DecryptForeignPasswords(Guid dataSourceID, Connection connection)
        {
            foreach (var sensitivePropertyDefinition in connection.GetForeignSensitivePropertyDefinitions(SensitivePropertyType.Password))
            {
                var sourceRepositoryId = Guid.Parse(sensitivePropertyDefinition.Value.SourceRepositoryId);
                var sourceConnectionId = Guid.Parse(sensitivePropertyDefinition.Value.SourceConnectionId);
                var passwordInformation = GetConnectionPasswordInformation(dataSourceID, sourceRepositoryId, sourceConnectionId);
                var passwordKey = Convert.FromBase64String(passwordInformation.PasswordKey);

                connection.SetSensitivePropertyValueFromString(sensitivePropertyDefinition, connection.DecryptForeignSensitiveOrPassword(sensitivePropertyDefinition.Value, passwordKey));
            }
        }

        private static void DecryptForeignSensitives(Guid dataSourceID, Connection connection)
        {
            foreach (var sensitivePropertyDefinition in connection.GetForeignSensitivePropertyDefinitions(SensitivePropertyType.Sensitive))
            {
                var sourceRepositoryId = Guid.Parse(sensitivePropertyDefinition.Value.SourceRepositoryId);
                var sourceConnectionId = Guid.Parse(sensitivePropertyDefinition.Value.SourceConnectionId);
                var sensitiveInformation = GetConnectionSensitiveInformation(dataSourceID, sourceRepositoryId, sourceConnectionId);
                var sensitiveKey = Convert.FromBase64String(sensitiveInformation.SensitiveKey);

                connection.SetSensitivePropertyValueFromString(sensitivePropertyDefinition, connection.DecryptForeignSensitiveOrPassword(sensitivePropertyDefinition.Value, sensitiveKey));
            }
        }

        /// <summary>
        /// Inverse of EncryptHubConnectionKey: base64 text encrypted with the company key back to
        /// raw key bytes. An empty input gives null.
        /// </summary>
        private static byte[] DecryptHubConnectionKey(Guid dataSourceID, string base64Key)
        {
            if (string.IsNullOrEmpty(base64Key))
            {
                return null;
            }

            var companyKey = GetCompanyKey(dataSourceID);

            return Managed.DecryptWithKey(base64Key.DecodeFromBase64(), companyKey);
        }

        /// <summary>
        /// The key is decoded from base64 and re-encrypted with the company key, so the connection
        /// never holds the raw per-entry key in clear.
        /// </summary>
        private static string EncryptHubConnectionKey(Guid dataSourceID, string base64Key)
        {
            if (string.IsNullOrEmpty(base64Key))
            {
                return null;
            }

            var companyKey = GetCompanyKey(dataSourceID);

            return Managed.EncryptWithKeyAsBase64String(base64Key.DecodeFromBase64(), companyKey);
        }

        /// <summary>
        /// These ID-based checks need the connection to be loaded in one of the connection
        /// managers. When it is not, the check is skipped with a debug log and an empty key reaches
        /// the caller.
        /// </summary>
        private static void EnsureValidForDecryption(EntryPassword password, Guid connectionID)
        {
            var connection = FindConnectionFromId(connectionID);

            if (connection is null)
            {
                LogManager.LogDebug($"HB -> Unable to find connection to check version.  Is it from another vault? {connectionID}");
                return;
            }

            EnsureValidForDecryption(password, connection);
        }

        private static void EnsureValidForDecryption(EntrySensitive sensitive, Guid connectionID)
        {
            var connection = FindConnectionFromId(connectionID);

            if (connection is null)
            {
                LogManager.LogDebug($"HB -> Unable to find connection to check version.  Is it from another vault? {connectionID}");
                return;
            }

            EnsureValidForDecryption(sensitive, connection);
        }

        /// <summary>
        /// An attachment with an empty password key cannot be decrypted, so this throws with the
        /// attachment attached to the exception.
        /// </summary>
        private static void EnsureValidForDecryption(AttachmentPassword password, AttachmentItem attachment)
        {
            if (string.IsNullOrEmpty(password.PasswordKey))
            {
                throw new HubAttachmentDecryptionException(attachment, MsgResources.PotentiallyCorruptedConnection);
            }
        }

        private static void EnsureValidForDecryption(EntryPassword password, Connection connection)
        {
            EnsureValidForDecryption(password.PasswordKey, connection);
        }

        private static void EnsureValidForDecryption(EntrySensitive sensitive, Connection connection)
        {
            EnsureValidForDecryption(sensitive.SensitiveKey, connection);
        }

        /// <summary>
        /// An empty key throws HubConnectionDecryptionException carrying the connection.
        /// </summary>
        private static void EnsureValidForDecryption(string key, Connection connection)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new HubConnectionDecryptionException(connection, MsgResources.PotentiallyCorruptedConnection);
            }
        }

        /// <summary>
        /// Shared connections are searched first, then private ones. The first ID match wins.
        /// </summary>
        private static Connection FindConnectionFromId(Guid connectionID)
        {
            var connection = ConnectionManager.Connections.FirstOrDefault(c => c.ID.Equals(connectionID));

            if (connection is null)
            {
                connection = PrivateConnectionManager.Connections.FirstOrDefault(c => c.ID.Equals(connectionID));
            }

            return connection;
        }

        private static Guid? FindParentConnectionId(Connection[] connections, Connection child)
        {
            return FindParentConnectionId(connections, child.Groups.FirstOrDefault(), child.ConnectionType == ConnectionType.Group);
        }

        /// <summary>
        /// A folder's group is its own path, so its parent is the parent group, while a
        /// non-folder's parent is its group itself. Folder "A\B" looks for a group connection at
        /// "A"; a connection in "A\B" looks for one at "A\B".
        /// </summary>
        private static Guid? FindParentConnectionId(Connection[] connections, string group, bool isFolder)
        {
            if (string.IsNullOrEmpty(group))
            {
                return null;
            }

            var parentGroup = group;

            if (isFolder)
            {
                parentGroup = GroupConnectionTypeManager.GetParentGroup(group);
            }

            // Only group connections whose first group path equals the target match. No match, or
            // an empty group, gives null, meaning no parent.
            return connections.FirstOrDefault(c => string.Equals(c.Groups.FirstOrDefault(), parentGroup) && c.ConnectionType == ConnectionType.Group)?.ID;
        }

        private static HubClient GetClient(Guid dataSourceId)
        {
            if (hubClients.Contains(dataSourceId))
            {
                return hubClients.Get(dataSourceId);
            }

            // A missing client is reported as the same ApiException a 401 response would produce,
            // so callers handle it like an expired session.
            throw new ApiException("Unauthorized.", 401, string.Empty, null, null);
        }

        private static byte[] GetCompanyKey(Guid dataSourceId)
        {
            if (!companyKeys.Contains(dataSourceId))
            {
                return null;
            }
            
            return companyKeys.Get(dataSourceId);
        }

        /// <summary>
        /// Finds the engine holding the vault's loaded connections. The data source may be the ID
        /// itself or the private vault of another data source. The result is null when the
        /// requested vault is not the data source's current repository.
        /// </summary>
        private static ConnectionEngine GetConnectionEngine(Guid dataSourceID, Guid repositoryID)
        {
            var dataSource = DataSourceManager.DataSources.FirstOrDefault(d => d.ID == dataSourceID);

            if (dataSource is null)
            {
                dataSource = DataSourceManager.DataSources.FirstOrDefault(d => d.PrivateVaultDataSource?.ID == dataSourceID);

                if (dataSource is null)
                {
                    return null;
                }

                dataSource = dataSource.PrivateVaultDataSource;
            }

            if (!repositoryID.ToString().Equals(dataSource.RepositoryID))
            {
                LogManager.LogDebug($"HB -> Desynchronized repository ID from connections. {repositoryID} vs {dataSource.RepositoryID}");
                return null;
            }

            return dataSource.Engine;
        }

        /// <summary>
        /// Per-entry password keys are cached per data source, vault and connection until LogOff.
        /// When the connection is loaded, an empty key throws before anything is cached.
        /// </summary>
        private static EntryPassword GetConnectionPasswordInformation(Guid dataSourceId, Guid repositoryID, Guid connectionID)
        {
            if (passwordKeys.Contains(dataSourceId, repositoryID, connectionID))
            {
                return passwordKeys.Get(dataSourceId, repositoryID, connectionID);
            }

            var passwordAndKey = GetClient(dataSourceId).GetEntryPasswordKey(repositoryID, connectionID);
            EnsureValidForDecryption(passwordAndKey, connectionID);
            passwordKeys.Set(dataSourceId, repositoryID, connectionID, passwordAndKey);

            return passwordAndKey;
        }

        /// <summary>
        /// Same caching and validation as GetConnectionPasswordInformation, for sensitive keys.
        /// </summary>
        private static EntrySensitive GetConnectionSensitiveInformation(Guid dataSourceId, Guid repositoryID, Guid connectionID)
        {
            if (sensitiveKeys.Contains(dataSourceId, repositoryID, connectionID))
            {
                return sensitiveKeys.Get(dataSourceId, repositoryID, connectionID);
            }

            var sensitive = GetClient(dataSourceId).GetEntrySensitiveKey(repositoryID, connectionID);
            EnsureValidForDecryption(sensitive, connectionID);
            sensitiveKeys.Set(dataSourceId, repositoryID, connectionID, sensitive);

            return sensitive;
        }

        /// <summary>
        /// Does nothing when no engine matches the data source and vault.
        /// </summary>
        private static void AddToCurrentConnections(Guid dataSourceID, Guid repositoryID, Connection connection)
        {
            GetConnectionEngine(dataSourceID, repositoryID)?.InternalConnectionList.Add(connection);
        }

        /// <summary>
        /// Returns a copy of the engine's connections, or null when no engine matches.
        /// </summary>
        private static List<Connection> GetCurrentConnections(Guid dataSourceID, Guid repositoryID)
        {
            var engine = GetConnectionEngine(dataSourceID, repositoryID);
            
            return engine?.Connections.ToList();
        }

        /// <summary>
        /// The current user is fetched once per data source and reused until LogOff.
        /// </summary>
        private static AuthenticatedUser GetCurrentUserFromCache(Guid dataSourceId)
        {
            if (usersCache.Contains(dataSourceId))
            {
                return usersCache.Get(dataSourceId);
            }

            var userAuthenticated = GetClient(dataSourceId).GetCurrentUser();
            usersCache.Set(dataSourceId, userAuthenticated);

            return userAuthenticated;
        }

        /// <summary>
        /// Maps each named group connection's first path to the connection. A later group with the
        /// same path overwrites an earlier one.
        /// </summary>
        private static Dictionary<string, Connection> GetFoldersByPath(Dictionary<Guid, Connection> connections)
        {
            var folders = new Dictionary<string, Connection>();
            
            foreach (var connection in connections.Values)
            {
                if (connection.ConnectionType == ConnectionType.Group && !string.IsNullOrEmpty(connection.Name))
                {
                    var group = connection.Groups.First();
                    folders[group] = connection;
                }
            }
            
            return folders;
        }

        /// <summary>
        /// Every fresh fetch updates the shared snapshot and its timestamp, restarting the throttle
        /// window. The per-data-source transactionStatesCache is not touched here; callers update
        /// it.
        /// </summary>
        private static TransactionStates GetTransactionStates(Guid dataSourceId)
        {
            var states = GetClient(dataSourceId).GetTransactionStates();

            timestampTransactionStates.System = states.System;
            timestampTransactionStates.Vaults = states.Vaults;
            timestampTransactionStates.UpdatedOn = DateTime.Now;

            return states;
        }

        /// <summary>
        /// User history is cached as a dictionary by user ID. Duplicate IDs from the server would
        /// make ToDictionary throw.
        /// </summary>
        private static Dictionary<Guid, UserHistory> GetUserHistory(Guid dataSourceId)
        {
            if (!userHistoryCache.Contains(dataSourceId))
            {
                var users = GetClient(dataSourceId).GetUsersHistory();
                userHistoryCache.Set(dataSourceId, users.ToDictionary(u => u.Id));
            }

            return userHistoryCache.Get(dataSourceId);
        }

        /// <summary>
        /// Users allowed offline access get the offline entry set. Both calls pass the known vault
        /// and data source versions, in different argument orders.
        /// </summary>
        private static ICollection<Entry> GetVaultEntries(HubClient hubClient, AuthenticatedUser user, Guid repositoryID, Guid dataSourceVersion, long vaultVersion)
        {
            if (!user.CanAccessOffline)
            {
                return hubClient.GetEntries(repositoryID, null, vaultVersion, dataSourceVersion);
            }
            
            return hubClient.GetOfflineVaultEntries(repositoryID, vaultVersion, dataSourceVersion);
        }

        /// <summary>
        /// Administrators and private vaults get every right. Otherwise the user's own vault rights
        /// are merged with those of each group that both has vault rights and contains the user.
        /// With neither, the default VaultPermission is returned.
        /// </summary>
        private static VaultPermission GetVaultPermissions(Vault vault, User user, IEnumerable<Group> groups)
        {
            var vaultPermission = new VaultPermission();
            
            if (user.IsAdministrator || vault.Type == VaultType.Private)
            {
                vaultPermission.AllowAll();
                return vaultPermission;
            }

            if (vault.VaultPermissions.Users.ContainsKey(user.Id.ToString()))
            {
                vaultPermission = vaultPermission.Merge(vault.VaultPermissions.Users[user.Id.ToString()]);
            }

            foreach (var @group in groups)
            {
                if (vault.VaultPermissions.Groups.ContainsKey(group.Id.ToString()) && @group.UserIds.Contains(user.Id))
                {
                    vaultPermission = vaultPermission.Merge(vault.VaultPermissions.Groups[group.Id.ToString()]);
                }
            }

            return vaultPermission;
        }

        private static void HandlePreLoginException(ApiException e)
        {
            switch (e.StatusCode)
            {
                case 403:
                    // The 403 body is parsed case-insensitively as a reason name. When parsing
                    // fails, reason holds the enum's default value.
                    Enum.TryParse(e.Response, true, out ForbidResultReason reason);

                    switch (reason)
                    {
                        case ForbidResultReason.Totp:
                            UIManager.ShowErrorMessage(UIResources.lbl2FARequiredMessage);
                            break;
                        case ForbidResultReason.UserDisabled:
                            UIManager.ShowErrorMessage(MsgResources.UserIsDisabledPleaseContactYourAdministratorToEnableYourAccount);
                            break;
                        case ForbidResultReason.InvitationPending:
                            UIManager.ShowErrorMessage(MsgResources.InvitationStateInvalidPleaseContactYourAdministratorToRequestAnInvitation);
                            break;
                        case ForbidResultReason.SetupNeeded:
                            UIManager.ShowErrorMessage(MsgResources.YouMustDoTheInitialSetupViaTheWeb);
                            break;
                        case ForbidResultReason.BlockedIp:
                            UIManager.ShowErrorMessage(MsgResources.YourIPAddressIsNotAllowed);
                            break;
                        default:
                            UIManager.ShowErrorDetailMessage(MsgResources.AccessDenied, $"Status: 403{Environment.NewLine}Response: {e.Response}");
                            break;
                    }
                    break;
                case 500:
                    UIManager.ShowErrorMessage(MsgResources.UnknownError);
                    break;
                default:
                    UIManager.ShowErrorDetailMessage(MsgResources.UnknownError, $"Status: {e.StatusCode}{Environment.NewLine}Response: {e.Response}");
                    break;
            }
        }

        /// <summary>
        /// Upgrades entries at Website version or lower to the folder-based layout in one
        /// MigrateManyEntries request. Missing folders are created for every group path and
        /// shortcuts for extra paths, and each connection is re-parented under its first path.
        /// Nothing happens when the running assembly version is below entryMigrationVersion.
        /// </summary>
        private static void MigrateEntries(Guid dataSourceID, Guid repositoryID, Dictionary<Guid, Connection> connections, Dictionary<Guid, Entry> entries)
        {
            var frameworkVersion = new Version(Kernel.SystemService.AssemblyVersion);
            var entryMigrationVersion = new Version(2021, 2, 0);

            if (frameworkVersion < entryMigrationVersion)
            {
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.Migrating);

            var migrateRequest = new MigrateRequest
            {
                EntriesToMigrate = new List<Entry>(),
                VaultId = repositoryID
            };
            // Named folders are indexed by path so each missing folder is created only once across
            // all connections.
            var folders = GetFoldersByPath(connections);

            // Iterates a snapshot, so folder connections created below are not themselves migrated
            // again. They are already in the request.
            foreach (var connection in connections.Values.ToArray())
            {
                if (connection.SharedTemplate)
                {
                    continue;
                }

                // Shared templates, entries already above Website version and connections the user
                // cannot edit are skipped.
                if (entries.ContainsKey(connection.ID) && entries[connection.ID].Metadata.VaultVersion > VaultVersion.Website)
                {
                    continue;
                }

                if (!SecurityRoleManager.HasAccess(connection, SecurityRoleRight.Edit))
                {
                    continue;
                }

                var shortcutGroups = connection.Group.Split(';').ToList();
                if (connection.ConnectionType != ConnectionType.Root)
                {
                    for (var i = 0; i < shortcutGroups.Count; i++)
                    {
                        var group = shortcutGroups[i];
                        if (string.IsNullOrEmpty(group))
                        {
                            continue;
                        }

                        var path = string.Empty;

                        // Each prefix of the path is checked. "A\B\C" produces the prefixes "A",
                        // "A\B" and "A\B\C", and a folder entry is created for each one not yet
                        // known.
                        foreach (var part in group.Split('\\'))
                        {
                            path += path.Length == 0 ? part : $@"\{part}";
                            if (folders.ContainsKey(path))
                            {
                                continue;
                            }

                            var folder = ConnectionManager.CreateGroupConnection(path);
                            connections.Add(folder.ID, folder);
                            folders.Add(path, folder);
                            // The new folder is added to connections before the conversion, so
                            // later prefixes can find it as their parent.
                            var folderEntry = ConvertConnectionToEntry(dataSourceID, repositoryID, folder, true, connections.Values.ToArray());
                            migrateRequest.EntriesToMigrate.Add(folderEntry);
                        }

                        // Paths after the first become shortcut entries; the first path is used
                        // for the connection's own parent.
                        if (i > 0)
                        {
                            var shortcut = CreateShortcut(connections.Values.ToList(), connection, group);
                            migrateRequest.EntriesToMigrate.Add(shortcut);
                        }
                    }
                }

                var currentConnections = connections.Values.ToArray();
                var connectionEntry = ConvertConnectionToEntry(dataSourceID, repositoryID, connection, true, currentConnections);
                // Metadata is forced to the new layout, and the parent is found from the first
                // path. A folder path is resolved to its parent group.
                connectionEntry.Metadata.VaultVersion = VaultVersion.WindowsFramework_2;
                connectionEntry.Metadata.Type = connection.ConnectionType == ConnectionType.Group ? EntryType.Folder : EntryType.Connection;
                connectionEntry.Metadata.ConnectionType = (int?)connection.ConnectionType;
                connectionEntry.Metadata.ParentId = FindParentConnectionId(currentConnections, shortcutGroups.FirstOrDefault() ?? string.Empty, connectionEntry.Metadata.Type == EntryType.Folder);

                migrateRequest.EntriesToMigrate.Add(connectionEntry);
            }

            var response = GetClient(dataSourceID).MigrateManyEntries(migrateRequest);

            // Rejected entries are reported as a count to the user and logged individually.
            // Migrated entries are not rolled back.
            if (response.Rejected.Count > 0)
            {
                UIManager.ShowWarningMessage(string.Format(MsgResources.UnableToMigrateXEntries, response.Rejected.Count));

                foreach (var rejected in response.Rejected)
                {
                    LogManager.LogSilentError($"Unable to migrate entry '{rejected.Metadata.Name} ({rejected.Id})'.");
                }
            }

            // The vault version may have changed with the migration, so the cached vault is
            // dropped and fetched again on the next GetVault.
            vaultsCache.Remove(dataSourceID, repositoryID);

            UIManager.HideWaitProgress();
        }

        private static void RemoveClient(Guid dataSourceId)
        {
            hubClients.Remove(dataSourceId);
        }

        private static void RemoveCompanyKey(Guid dataSourceId)
        {
            companyKeys.Remove(dataSourceId);
        }

        /// <summary>
        /// Uploads the entry. If the connection is already in the given list, that in-memory copy
        /// gets the new name and group and the engine list is marked dirty. Returns true when the
        /// server's created and modified dates are equal, which happens for a new entry.
        /// </summary>
        private static bool SaveConnectionAsEntry(Guid dataSourceID, Guid repositoryID, Connection toSave, Connection[] currentConnections)
        {
            var entry = ConvertConnectionToEntry(dataSourceID, repositoryID, toSave, false, currentConnections);
            var savedEntry = GetClient(dataSourceID).PutEntry(repositoryID, toSave.ID, entry);
            var connectionToMarkAsDirty = currentConnections.FirstOrDefault(c => c.ID.Equals(toSave.ID));

            if (connectionToMarkAsDirty is not null)
            {
                connectionToMarkAsDirty.Name = toSave.Name;
                connectionToMarkAsDirty.Group = toSave.Group;

                GetConnectionEngine(dataSourceID, repositoryID)?.InternalConnectionList.MarkAsDirty();
            }

            return savedEntry.Audit.CreatedDate.Equals(savedEntry.Audit.ModifiedDate);
        }

        private static void SetClient(Guid dataSourceId, HubClient hubClient)
        {
            hubClients.Set(dataSourceId, hubClient);
        }

        private static void SetCompanyKey(Guid dataSourceId, byte[] companyKey)
        {
            companyKeys.Set(dataSourceId, companyKey);
        }

        /// <summary>
        /// Only the system part is replaced; the cached vault states stay as they were.
        /// </summary>
        private static void SetSystemTransactionState(Guid dataSourceID, TransactionStates states)
        {
            var current = GetCachedTransactionStates(dataSourceID);
            current.System = states.System;
        }

        private static void SetVaultTransactionState(Guid dataSourceID, Guid repositoryID, TransactionStates newStates)
        {
            var states = GetCachedTransactionStates(dataSourceID);

            // A vault missing from the new states keeps its previously cached state.
            if (!newStates.Vaults.ContainsKey(repositoryID.ToString()))
            {
                return;
            }

            states.Vaults[repositoryID.ToString()] = newStates.Vaults[repositoryID.ToString()];
        }

        /// <summary>
        /// Shows the offline-password dialog for the given context. Cancel yields false with null
        /// bytes.
        /// </summary>
        private static bool TryGetHubOfflinePrivateKeyBytes(EncryptionContext encryptionContext, out byte[] passwordBytes)
        {
            var result = Kernel.UIService.ShowHubOfflinePassword(encryptionContext);

            if (result.Canceled)
            {
                passwordBytes = null;
                return false;
            }

            passwordBytes = result.PrivateKeyBytes;
            return true;
        }

        /// <summary>
        /// Company keys per data source ID, also stored under the user's vault ID by the connect
        /// paths. GetCompanyKey returns null for unknown IDs.
        /// </summary>
        private static readonly HubCache<byte[]> companyKeys = new HubCache<byte[]>();
        /// <summary>
        /// Group lists per data source, filled by GetGroups and cleared by LogOff.
        /// </summary>
        private static readonly HubCache<ICollection<Group>> groupsCache = new HubCache<ICollection<Group>>();
        /// <summary>
        /// HubClient per data source ID, and per vault ID after Connect or ConnectFromDeviceKey.
        /// GetClient throws its 401 ApiException when an ID is absent.
        /// </summary>
        private static readonly HubCache<HubClient> hubClients = new HubCache<HubClient>();
        /// <summary>
        /// Per-entry password keys by data source, vault and connection, filled lazily by
        /// GetConnectionPasswordInformation.
        /// </summary>
        private static readonly HubConnectionCache<EntryPassword> passwordKeys = new HubConnectionCache<EntryPassword>();
        /// <summary>
        /// Per-entry sensitive keys with the same keying and lifetime as passwordKeys.
        /// </summary>
        private static readonly HubConnectionCache<EntrySensitive> sensitiveKeys = new HubConnectionCache<EntrySensitive>();
        /// <summary>
        /// One snapshot of the last fetched transaction states and when it was fetched, shared by
        /// every data source for the throttled change checks.
        /// </summary>
        private static readonly TimestampTransactionStates timestampTransactionStates = new TimestampTransactionStates();
        /// <summary>
        /// Last known transaction states per data source, updated piecewise for the system part and
        /// per vault.
        /// </summary>
        private static readonly HubCache<TransactionStates> transactionStatesCache = new HubCache<TransactionStates>();
        /// <summary>
        /// User history by user ID per data source, used for audit names in GetConnections.
        /// </summary>
        private static readonly HubCache<Dictionary<Guid, UserHistory>> userHistoryCache = new HubCache<Dictionary<Guid, UserHistory>>();
        /// <summary>
        /// Current authenticated user per data source, fetched on first use.
        /// </summary>
        private static readonly HubCache<AuthenticatedUser> usersCache = new HubCache<AuthenticatedUser>();
        /// <summary>
        /// Vault details per data source and vault. MigrateEntries and LogOff invalidate them.
        /// </summary>
        private static readonly HubVaultCache<Vault> vaultsCache = new HubVaultCache<Vault>();
    }
}

// Stand-in for the maker's Daldevel.Hub client library: the Hub REST client, JSON over HttpClient against the Hub URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace Daldevel.Hub.Clients
{
    public class HubClient
    {
        private readonly string baseUrl;
        private readonly HttpClient httpClient;

        public HubClient(string baseUrl, HttpClient httpClient)
        {
            baseUrl = baseUrl ?? string.Empty;
            if (!baseUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                baseUrl = "https://" + baseUrl;
            }

            this.baseUrl = baseUrl.TrimEnd('/');
            this.httpClient = httpClient;
        }

        #region Authentication
        public AuthenticationResult PreLogin() => this.Send<AuthenticationResult>(HttpMethod.Post, "api/v1/authentication/pre-login", null);

        public HubResponse Login() => this.Send(HttpMethod.Post, "api/v1/authentication/login", null);

        public AuthenticatedUser GetCurrentUser() => this.Send<AuthenticatedUser>(HttpMethod.Get, "api/v1/users/me", null);
        #endregion

        #region System
        public ServerConfiguration GetServerConfiguration() => this.Send<ServerConfiguration>(HttpMethod.Get, "api/v1/server-configuration", null);

        public SystemSettings GetSystemSettings() => this.Send<SystemSettings>(HttpMethod.Get, "api/v1/system-settings", null);

        public TransactionStates GetTransactionStates() => this.Send<TransactionStates>(HttpMethod.Get, "api/v1/transaction-states", null);

        public ICollection<User> GetUsers() => this.Send<List<User>>(HttpMethod.Get, "api/v1/users", null);

        public ICollection<UserHistory> GetUsersHistory() => this.Send<List<UserHistory>>(HttpMethod.Get, "api/v1/users/history", null);

        public ICollection<Group> GetGroups() => this.Send<List<Group>>(HttpMethod.Get, "api/v1/groups", null);

        public ICollection<OpenedEntry> GetHubOpenEntries() => this.Send<List<OpenedEntry>>(HttpMethod.Get, "api/v1/open-entries", null);

        public void PutOpenEntry(Guid openedEntryId, OpenedEntry openedEntry) => this.Send(HttpMethod.Put, $"api/v1/open-entries/{openedEntryId}", openedEntry);

        public void DeleteOpenEntry(Guid openedEntryId) => this.Send(HttpMethod.Delete, $"api/v1/open-entries/{openedEntryId}", null);
        #endregion

        #region Templates
        public ICollection<EntryTemplate> GetEntryTemplates() => this.Send<List<EntryTemplate>>(HttpMethod.Get, "api/v1/entry-templates", null);

        public void PutEntryTemplate(Guid templateId, EntryTemplate template) => this.Send(HttpMethod.Put, $"api/v1/entry-templates/{templateId}", template);

        public void DeleteEntryTemplate(Guid templateId) => this.Send(HttpMethod.Delete, $"api/v1/entry-templates/{templateId}", null);

        public ICollection<PasswordTemplate> GetPasswordTemplates() => this.Send<List<PasswordTemplate>>(HttpMethod.Get, "api/v1/password-templates", null);

        public void PutPasswordTemplate(Guid templateId, PasswordTemplate template) => this.Send(HttpMethod.Put, $"api/v1/password-templates/{templateId}", template);

        public void DeletePasswordTemplate(Guid templateId) => this.Send(HttpMethod.Delete, $"api/v1/password-templates/{templateId}", null);
        #endregion

        #region Users
        public ICollection<RecentEntry> GetUserRecentEntries(Guid userId) => this.Send<List<RecentEntry>>(HttpMethod.Get, $"api/v1/users/{userId}/recent-entries", null);

        public void PutUserRecentEntries(Guid userId, RecentEntry recentEntry) => this.Send(HttpMethod.Put, $"api/v1/users/{userId}/recent-entries", recentEntry);

        public void DeleteUserRecentEntries(Guid userId) => this.Send(HttpMethod.Delete, $"api/v1/users/{userId}/recent-entries", null);

        public ICollection<EntryOverride> GetUserEntryOverrides(Guid userId) => this.Send<List<EntryOverride>>(HttpMethod.Get, $"api/v1/users/{userId}/entry-overrides", null);

        public void PutUserEntryOverride(Guid userId, Guid vaultId, Guid entryId, EntryOverride entryOverride) => this.Send(HttpMethod.Put, $"api/v1/users/{userId}/entry-overrides/{vaultId}/{entryId}", entryOverride);

        public void DeleteUserEntryOverride(Guid userId, Guid vaultId, Guid entryId) => this.Send(HttpMethod.Delete, $"api/v1/users/{userId}/entry-overrides/{vaultId}/{entryId}", null);
        #endregion

        #region Vaults
        public ICollection<Vault> GetVaults() => this.Send<List<Vault>>(HttpMethod.Get, "api/v1/vaults", null);

        public Vault GetVault(Guid vaultId) => this.Send<Vault>(HttpMethod.Get, $"api/v1/vaults/{vaultId}", null);

        public ICollection<Log> GetVaultLogs(Guid vaultId) => this.Send<List<Log>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/logs", null);

        public ICollection<OpenedEntry> GetVaultOpenEntries(Guid vaultId) => this.Send<List<OpenedEntry>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/open-entries", null);

        public ICollection<DeletedEntry> GetDeletedEntries(Guid vaultId) => this.Send<List<DeletedEntry>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/deleted-entries", null);

        public HubResponse RestoreDeletedEntry(Guid vaultId, Guid entryId) => this.Send(HttpMethod.Post, $"api/v1/vaults/{vaultId}/deleted-entries/{entryId}/restore", null);

        public ICollection<Entry> GetEntries(Guid vaultId, Guid? parentId, long vaultTick, Guid systemId)
        {
            var query = $"api/v1/vaults/{vaultId}/entries?tick={vaultTick}&systemId={systemId}";
            if (parentId.HasValue)
            {
                query += $"&parentId={parentId.Value}";
            }

            return this.Send<List<Entry>>(HttpMethod.Get, query, null);
        }

        public ICollection<Entry> GetOfflineVaultEntries(Guid vaultId, long vaultTick, Guid systemId) => this.Send<List<Entry>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/offline-entries?tick={vaultTick}&systemId={systemId}", null);

        public Entry PutEntry(Guid vaultId, Guid entryId, Entry entry) => this.Send<Entry>(HttpMethod.Put, $"api/v1/vaults/{vaultId}/entries/{entryId}", entry);

        public void DeleteEntry(Guid vaultId, Guid entryId) => this.Send(HttpMethod.Delete, $"api/v1/vaults/{vaultId}/entries/{entryId}", null);

        public void MoveEntry(MoveRequest moveRequest) => this.Send(HttpMethod.Post, "api/v1/entries/move", moveRequest);

        public MigrateResult MigrateManyEntries(MigrateRequest migrateRequest) => this.Send<MigrateResult>(HttpMethod.Post, $"api/v1/vaults/{migrateRequest.VaultId}/entries/migrate", migrateRequest);

        public EntryPassword GetEntryPasswordKey(Guid vaultId, Guid entryId) => this.Send<EntryPassword>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/password", null);

        public EntrySensitive GetEntrySensitiveKey(Guid vaultId, Guid entryId) => this.Send<EntrySensitive>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/sensitive", null);

        public ICollection<Log> GetEntryLogs(Guid vaultId, Guid entryId) => this.Send<List<Log>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/logs", null);

        public ICollection<OpenedEntry> GetEntryOpenEntries(Guid vaultId, Guid entryId) => this.Send<List<OpenedEntry>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/open-entries", null);
        #endregion

        #region History
        public ICollection<Entry> GetEntryHistory(Guid vaultId, Guid entryId) => this.Send<List<Entry>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/history", null);

        public Entry GetEntryHistoryVersion(Guid vaultId, Guid entryId, int version) => this.Send<Entry>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/history/{version}", null);

        public EntryPassword GetEntryHistoryPasswordKey(Guid vaultId, Guid entryId, int version) => this.Send<EntryPassword>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/history/{version}/password", null);

        public EntrySensitive GetEntryHistorySensitiveKey(Guid vaultId, Guid entryId, int version) => this.Send<EntrySensitive>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/history/{version}/sensitive", null);

        public HubResponse DeleteEntryHistory(Guid vaultId, Guid entryId) => this.Send(HttpMethod.Delete, $"api/v1/vaults/{vaultId}/entries/{entryId}/history", null);

        public void RestoreEntry(Guid vaultId, Guid entryId, int version) => this.Send(HttpMethod.Post, $"api/v1/vaults/{vaultId}/entries/{entryId}/history/{version}/restore", null);
        #endregion

        #region Attachments
        public ICollection<Attachment> GetAttachments(Guid vaultId, Guid entryId) => this.Send<List<Attachment>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/attachments", null);

        public AttachmentPassword GetAttachmentPasswordKey(Guid vaultId, Guid entryId, Guid attachmentId) => this.Send<AttachmentPassword>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/attachments/{attachmentId}/password", null);

        public FileResponse GetAttachmentFile(Guid vaultId, Guid entryId, Guid attachmentId)
        {
            var response = this.SendRequest(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/attachments/{attachmentId}/file", null);
            return new FileResponse((int)response.StatusCode, GetHeaders(response), response.Content.ReadAsStreamAsync().GetAwaiter().GetResult());
        }

        public void PutAttachment(Guid vaultId, Guid entryId, Guid attachmentId, Attachment attachment, byte[] file)
        {
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StringContent(JsonConvert.SerializeObject(attachment), Encoding.UTF8, "application/json"), "attachment");
                content.Add(new ByteArrayContent(file ?? Array.Empty<byte>()), "file", attachment?.Metadata?.Filename ?? attachmentId.ToString());
                this.SendRequest(HttpMethod.Put, $"api/v1/vaults/{vaultId}/entries/{entryId}/attachments/{attachmentId}", content);
            }
        }

        public void DeleteAttachment(Guid vaultId, Guid entryId, Guid attachmentId) => this.Send(HttpMethod.Delete, $"api/v1/vaults/{vaultId}/entries/{entryId}/attachments/{attachmentId}", null);
        #endregion

        #region Handbook
        public ICollection<HandbookPage> GetHandbookPages(Guid vaultId, Guid entryId) => this.Send<List<HandbookPage>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/handbook-pages", null);

        public HandbookPage GetHandbookPage(Guid vaultId, Guid entryId, Guid pageId) => this.Send<HandbookPage>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/handbook-pages/{pageId}", null);

        public void PutHandbookPage(Guid vaultId, Guid entryId, Guid pageId, HandbookPage page) => this.Send(HttpMethod.Put, $"api/v1/vaults/{vaultId}/entries/{entryId}/handbook-pages/{pageId}", page);

        public void DeleteHandbookPage(Guid vaultId, Guid entryId, Guid pageId) => this.Send(HttpMethod.Delete, $"api/v1/vaults/{vaultId}/entries/{entryId}/handbook-pages/{pageId}", null);

        public ICollection<HandbookPage> GetHandbookPageHistories(Guid vaultId, Guid entryId, Guid pageId) => this.Send<List<HandbookPage>>(HttpMethod.Get, $"api/v1/vaults/{vaultId}/entries/{entryId}/handbook-pages/{pageId}/history", null);

        public void DeleteHandbookPageHistory(Guid vaultId, Guid entryId, Guid pageId, int version) => this.Send(HttpMethod.Delete, $"api/v1/vaults/{vaultId}/entries/{entryId}/handbook-pages/{pageId}/history/{version}", null);
        #endregion

        #region Transport
        private HubResponse Send(HttpMethod method, string path, object body)
        {
            var response = this.SendRequest(method, path, body == null ? null : ToJson(body));
            return new HubResponse((int)response.StatusCode, GetHeaders(response));
        }

        private T Send<T>(HttpMethod method, string path, object body)
        {
            var response = this.SendRequest(method, path, body == null ? null : ToJson(body));
            var json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        private HttpResponseMessage SendRequest(HttpMethod method, string path, HttpContent content)
        {
            var request = new HttpRequestMessage(method, this.baseUrl + "/" + path) { Content = content };
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            var response = this.httpClient.SendAsync(request).GetAwaiter().GetResult();
            var status = (int)response.StatusCode;
            if (status >= 300)
            {
                var text = response.Content == null ? string.Empty : response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                throw new ApiException($"The HTTP status code of the response was not expected ({status}).", status, text, GetHeaders(response), null);
            }

            return response;
        }

        private static StringContent ToJson(object body)
        {
            return new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        private static IReadOnlyDictionary<string, IEnumerable<string>> GetHeaders(HttpResponseMessage response)
        {
            var headers = response.Headers.ToDictionary(h => h.Key, h => h.Value, StringComparer.OrdinalIgnoreCase);
            if (response.Content != null)
            {
                foreach (var header in response.Content.Headers)
                {
                    headers[header.Key] = header.Value;
                }
            }

            return headers;
        }
        #endregion
    }
}

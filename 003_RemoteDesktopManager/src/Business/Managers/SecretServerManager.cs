using System;
using System.Collections.Generic;
using System.Linq;

using Daldevel.RemoteDesktopManager.Business.SecretServer;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SecretServerManager
    {
        /// <summary>
        /// Cache shared by every caller in the process. The key is the upper-cased host, domain and
        /// username joined with no separator. For example, host "srv", domain "corp" and user "bob"
        /// give "SRVCORPBOB". A null domain or username contributes nothing, because ?.ToUpper()
        /// yields null and string concatenation treats null as empty, so "srv" with no domain and
        /// user "bob" gives "SRVBOB".
        /// </summary>
        public static Dictionary<string, IAuthenticator> Authenticators = new Dictionary<string, IAuthenticator>();

        public const int GET_FOLDERS_COUNT = 1000;
        public const int GET_SECRETS_COUNT = 1000;

        /// <summary>
        /// Stores the reader's authenticator under the key described on the dictionary. The indexer
        /// assignment means a second call with the same host, domain and username replaces the
        /// earlier authenticator instead of throwing.
        /// </summary>
        public static void AddAuthenticator(SecretServerTokenReader reader)
        {
            //null host is not valid anywhere.
            if (string.IsNullOrEmpty(reader?.Configuration?.Host))
                return;

            // Upper-casing makes the lookup ignore case differences between configurations. All
            // three cache methods must build the key in exactly this same way, or entries stored
            // here will not be found later.
            Authenticators[reader.Configuration.Host.ToUpper() + reader.Configuration.Domain?.ToUpper() + reader.Configuration.Username?.ToUpper()] = reader.Authenticator;
        }

        /// <summary>
        /// Returns false for a null reader, null configuration or empty host, matching the early
        /// return in AddAuthenticator. Otherwise it checks for the same composite key.
        /// </summary>
        public static bool AuthenticatorExists(SecretServerTokenReader reader)
        {
            //null host is not valid anywhere.
            if (string.IsNullOrEmpty(reader?.Configuration?.Host))
                return false;

            return Authenticators.ContainsKey(reader.Configuration.Host.ToUpper() + reader.Configuration.Domain?.ToUpper() + reader.Configuration.Username?.ToUpper());
        }

        /// <summary>
        /// Returns null when the host is missing. For a valid host with no stored entry, the
        /// dictionary indexer throws KeyNotFoundException rather than returning null, so callers
        /// check AuthenticatorExists first.
        /// </summary>
        public static IAuthenticator GetAuthenticator(SecretServerTokenReader reader)
        {
            //null host is not valid anywhere.
            if (string.IsNullOrEmpty(reader?.Configuration?.Host))
                return null;

            return Authenticators[reader.Configuration.Host.ToUpper() + reader.Configuration.Domain?.ToUpper() + reader.Configuration.Username?.ToUpper()];
        }

        /// <summary>
        /// Chooses the reader implementation from the configuration flag and returns it through the
        /// shared ISecretServerReader interface. A null configuration yields null instead of
        /// throwing.
        /// </summary>
        public static ISecretServerReader InitializeReader(SecretServerConfiguration configuration)
        {
            if (configuration == null)
            {
                return null;
            }

            // When Windows authentication is on, the win-auth reader is built. Otherwise the token
            // reader is used, which is the type the authenticator cache methods accept.
            if (configuration.UseWindowsAuthentication)
            {
                return new SecretServerWinAuthReader(configuration);
            }
            else
            {
                return new SecretServerTokenReader(configuration);
            }
        }

        /// <summary>
        /// Maps the "records" array of a folder listing. It returns null for a null object or a
        /// missing "records" property, and an empty array when the array has no elements.
        /// </summary>
        public static FolderSummary[] ParseFolderSummaries(JObject jObject)
        {
            if (jObject == null)
            {
                return null;
            }

            var jTokenRecords = jObject["records"];
            if (jTokenRecords == null)
            {
                return null;
            }

            // The null check guards against Value<JArray>() yielding null for the token, so the
            // Select below always runs on a real array.
            var jArray = jTokenRecords.Value<JArray>();
            if (jArray == null)
            {
                return null;
            }

            // Each element becomes one FolderSummary. Every field uses ?. so an absent property
            // leaves that field null instead of throwing.
            return jArray.Select(x =>
            {
                return new FolderSummary
                {
                    FolderName = x["folderName"]?.Value<string>(),
                    FolderPath = x["folderPath"]?.Value<string>(),
                    FolderTypeID = x["folderTypeId"]?.Value<int?>(),
                    ID = x["id"]?.Value<int?>(),
                    InheritPermissions = x["inheritPermissions"]?.Value<bool?>(),
                    InheritSecretPolicy = x["inheritSecretPolicy"]?.Value<bool?>(),
                    ParentFolderID = x["parentFolderId"]?.Value<int?>(),
                    SecretPolicyID = x["secretPolicyId"]?.Value<int?>()
                };
            }).ToArray();

        }

        /// <summary>
        /// Same pattern as ParseFolderSummaries, but it reads the "items" property rather than
        /// "records". ToSecretModel uses it to fill a secret's field values.
        /// </summary>
        public static RestSecretItem[] ParseRestSecretItems(JObject jObject)
        {
            if (jObject == null)
            {
                return null;
            }

            var jTokenRecords = jObject["items"];
            if (jTokenRecords == null)
            {
                return null;
            }

            var jArray = jTokenRecords.Value<JArray>();
            if (jArray == null)
            {
                return null;
            }

            return jArray.Select(x =>
            {
                return new RestSecretItem
                {
                    FieldDescription = x["fieldDescription"]?.Value<string>(),
                    FieldID = x["fieldId"]?.Value<int?>(),
                    FieldName = x["fieldName"]?.Value<string>(),
                    FileAttachmentID = x["fileAttachmentId"]?.Value<int?>(),
                    Filename = x["filename"]?.Value<string>(),
                    IsFile = x["isFile"]?.Value<bool?>(),
                    IsNotes = x["isNotes"]?.Value<bool?>(),
                    IsPassword = x["isPassword"]?.Value<bool?>(),
                    ItemID = x["itemId"]?.Value<int?>(),
                    ItemValue = x["itemValue"]?.Value<string>(),
                    Slug = x["slug"]?.Value<string>(),
                };
            }).ToArray();

        }

        /// <summary>
        /// Maps the "records" array of a secret listing, with the same null results as the other
        /// Parse methods for missing input or a missing array.
        /// </summary>
        public static SecretSummary[] ParseSecretSummaries(JObject jObject)
        {
            if (jObject == null)
            {
                return null;
            }

            var jTokenRecords = jObject["records"];
            if (jTokenRecords == null)
            {
                return null;
            }

            var jArray = jTokenRecords.Value<JArray>();
            if (jArray == null)
            {
                return null;
            }

            return jArray.Select(x =>
             {
                 // Nested values need extra handling. extendedFields becomes an array of (name,
                 // value) tuples, or null when absent. responseCodes is converted with
                 // ToObject<string[]> rather than Value, because it is an array and not a single
                 // value. Date properties are read as nullable DateTime.
                 return new SecretSummary
                 {
                     Active = x["active"]?.Value<bool?>(),
                     AutoChangeEnabled = x["autoChangeEnabled"]?.Value<bool?>(),
                     CheckedOut = x["checkedOut"]?.Value<bool?>(),
                     CheckOutEnabled = x["checkOutEnabled"]?.Value<bool?>(),
                     CreateDate = x["createDate"]?.Value<DateTime?>(),
                     DaysUntilExpiration = x["daysUntilExpiration"]?.Value<int?>(),
                     DoubleLockEnabled = x["doubleLockEnabled"]?.Value<bool?>(),
                     ExtendedFields = x["extendedFields"]?.Value<JArray>()?.Select(f => (name: f["name"]?.Value<string>(), value: f["value"]?.Value<string>())).ToArray(),
                     FolderID = x["folderId"]?.Value<int?>(),
                     HidePassword = x["hidePassword"]?.Value<bool?>(),
                     ID = x["id"]?.Value<int?>(),
                     InheritsPermissions = x["inheritsPermissions"]?.Value<bool?>(),
                     IsOutOfSync = x["isOutOfSync"]?.Value<bool?>(),
                     IsRestricted = x["isRestricted"]?.Value<bool?>(),
                     LastAccessed = x["lastAccessed"]?.Value<DateTime?>(),
                     LastHeartBeatStatus = x["lastHeartBeatStatus"]?.Value<string>(),
                     LastPasswordChangeAttempt = x["lastPasswordChangeAttempt"]?.Value<DateTime?>(),
                     Name = x["name"]?.Value<string>(),
                     OutOfSyncReason = x["outOfSyncReason"]?.Value<string>(),
                     RequiresApproval = x["requiresApproval"]?.Value<bool?>(),
                     RequiresComment = x["requiresComment"]?.Value<bool?>(),
                     ResponseCodes = x["responseCodes"]?.ToObject<string[]>(),
                     SecretTemplateID = x["secretTemplateId"]?.Value<int?>(),
                     SecretTemplateName = x["secretTemplateName"]?.Value<string>(),
                     SiteID = x["siteId"]?.Value<int?>()
                 };
             }).ToArray();
        }

        /// <summary>
        /// Builds a paging wrapper from the top-level fields of a folder listing response. Records
        /// is parsed from the same object, so it is null whenever "records" is missing even if the
        /// paging fields are present.
        /// </summary>
        public static PagingOfFolderSummary ToPagingOfFolderSummary(JObject jobject)
        {
            if (jobject == null)
            {
                return null;
            }

            return new PagingOfFolderSummary
            {
                BatchCount = jobject["batchCount"]?.Value<int?>(),
                CurrentPage = jobject["currentPage"]?.Value<int?>(),
                HasNext = jobject["hasNext"]?.Value<bool?>(),
                HasPrev = jobject["hasPrev"]?.Value<bool?>(),
                NextSkip = jobject["nextSkip"]?.Value<int?>(),
                PageCount = jobject["pageCount"]?.Value<int?>(),
                PrevSkip = jobject["prevSkip"]?.Value<int?>(),
                Records = ParseFolderSummaries(jobject),
                Severity = jobject["severity"]?.Value<string>(),
                Skip = jobject["skip"]?.Value<int?>(),
                SortBy = jobject["sortBy"]?.Value<JArray>()?.Select(x =>
                {
                    // Each sortBy entry becomes a (direction, name, priority) tuple. Any missing
                    // part is null, and SortBy itself is null when the response has no sortBy
                    // array.
                    return (direction: x["direction"]?.Value<string>(),
                            name: x["name"]?.Value<string>(),
                            priority: x["priority"]?.Value<int?>());
                }).ToArray(),
                Success = jobject["success"]?.Value<bool?>(),
                Take = jobject["take"]?.Value<int?>(),
                Total = jobject["total"]?.Value<int?>()
            };
        }

        /// <summary>
        /// Mirrors ToPagingOfFolderSummary field for field. The only difference is that the records
        /// are parsed as secret summaries.
        /// </summary>
        public static PagingOfSecretSummary ToPagingOfSecretSummary(JObject jobject)
        {
            if (jobject == null)
            {
                return null;
            }

            return new PagingOfSecretSummary
            {
                BatchCount = jobject["batchCount"]?.Value<int?>(),
                CurrentPage = jobject["currentPage"]?.Value<int?>(),
                HasNext = jobject["hasNext"]?.Value<bool?>(),
                HasPrev = jobject["hasPrev"]?.Value<bool?>(),
                NextSkip = jobject["nextSkip"]?.Value<int?>(),
                PageCount = jobject["pageCount"]?.Value<int?>(),
                PrevSkip = jobject["prevSkip"]?.Value<int?>(),
                Records = ParseSecretSummaries(jobject),
                Severity = jobject["severity"]?.Value<string>(),
                Skip = jobject["skip"]?.Value<int?>(),
                SortBy = jobject["sortBy"]?.Value<JArray>()?.Select(x =>
                {
                    // Same sortBy tuple mapping as in the folder paging converter.
                    return (direction: x["direction"]?.Value<string>(),
                            name: x["name"]?.Value<string>(),
                            priority: x["priority"]?.Value<int?>());
                }).ToArray(),
                Success = jobject["success"]?.Value<bool?>(),
                Take = jobject["take"]?.Value<int?>(),
                Total = jobject["total"]?.Value<int?>()
            };
        }

        /// <summary>
        /// Maps a single secret object. Scalar properties are read directly from the top level,
        /// while Items comes from the nested "items" array through ParseRestSecretItems.
        /// </summary>
        public static SecretModel ToSecretModel(JObject jobject)
        {
            if (jobject == null)
            {
                return null;
            }

            return new SecretModel
            {
                AccessRequestWorkflowMapID = jobject["accessRequestWorkflowMapId"]?.Value<int?>(),
                Active = jobject["active"]?.Value<bool?>(),
                AllowOwnersUnrestrictedSshCommands = jobject["allowOwnersUnrestrictedSshCommands"]?.Value<bool?>(),
                AutoChangeEnabled = jobject["autoChangeEnabled"]?.Value<bool?>(),
                AutoChangeNextPassword = jobject["autoChangeNextPassword"]?.Value<string>(),
                CheckedOut = jobject["checkedOut"]?.Value<bool?>(),
                CheckOutChangePasswordEnabled = jobject["checkOutChangePasswordEnabled"]?.Value<bool?>(),
                CheckOutEnabled = jobject["checkOutEnabled"]?.Value<bool?>(),
                CheckOutIntervalMinutes = jobject["checkOutIntervalMinutes"]?.Value<int?>(),
                CheckOutMinutesRemaining = jobject["checkOutMinutesRemaining"]?.Value<int?>(),
                CheckOutUserDisplayName = jobject["checkOutUserDisplayName"]?.Value<string>(),
                CheckOutUserID = jobject["checkOutUserId"]?.Value<int?>(),
                DoubleLockID = jobject["doubleLockId"]?.Value<int?>(),
                EnableInheritPermissions = jobject["enableInheritPermissions"]?.Value<bool?>(),
                EnableInheritSecretPolicy = jobject["enableInheritSecretPolicy"]?.Value<bool?>(),
                FailedPasswordChangeAttempts = jobject["failedPasswordChangeAttempts"]?.Value<int?>(),
                FolderID = jobject["folderId"]?.Value<int?>(),
                ID = jobject["id"]?.Value<int?>(),
                IsDoubleLock = jobject["isDoubleLock"]?.Value<bool?>(),
                IsOutOfSync = jobject["isOutOfSync"]?.Value<bool?>(),
                IsRestricted = jobject["isRestricted"]?.Value<bool?>(),
                Items = ParseRestSecretItems(jobject),
                LastHeartBeatCheck = jobject["lastHeartBeatCheck"]?.Value<DateTime?>(),
                LastHeartBeatStatus = jobject["lastHeartBeatStatus"]?.Value<string>(),
                LastPasswordChangeAttempt = jobject["lastPasswordChangeAttempt"]?.Value<DateTime?>(),
                LauncherConnectAsSecretID = jobject["launcherConnectAsSecretId"]?.Value<int?>(),
                Name = jobject["name"]?.Value<string>(),
                OutOfSyncReason = jobject["outOfSyncReason"]?.Value<string>(),
                PasswordTypeWebScriptID = jobject["passwordTypeWebScriptId"]?.Value<int?>(),
                ProxyEnabled = jobject["proxyEnabled"]?.Value<bool?>(),
                RequiresApprovalForAccess = jobject["requiresApprovalForAccess"]?.Value<bool?>(),
                RequiresComment = jobject["requiresComment"]?.Value<bool?>(),
                ResponseCodes = jobject["responseCodes"]?.ToObject<string[]>(),
                RestrictSshCommands = jobject["restrictSshCommands"]?.Value<bool?>(),
                SecretPolicyID = jobject["secretPolicyId"]?.Value<int?>(),
                SecretTemplateID = jobject["secretTemplateId"]?.Value<int?>(),
                SecretTemplateName = jobject["secretTemplateName"]?.Value<string>(),
                SessionRecordingEnabled = jobject["sessionRecordingEnabled"]?.Value<bool?>(),
                SiteID = jobject["siteId"]?.Value<int?>()
            };
        }

        /// <summary>
        /// Turns a REST response body into a JObject without letting parse errors escape. A null
        /// response and unparsable content both log an error and return null, so callers only need
        /// a null check. The context value appears only in the null-response message.
        /// </summary>
        public static JObject TryParseContent(IRestResponse response, SecretServerAPIContext context)
        {
            if (response == null)
            {
                LogManager.LogDebug($"Secret Server - Null response in {context}", DebugLevel.Error);
                return null;
            }

            JObject jobject = null;
            try
            {
                // JObject.Parse throws when the content is not valid JSON or when its root is not
                // an object, such as a top-level array.
                jobject = JObject.Parse(response.Content);
            }
            catch (Exception)
            {
                // The exception is swallowed after logging the raw content, and jobject stays
                // null. Callers such as the To* converters then return null for that input.
                LogManager.LogDebug($"Secret Server - Error parsing content : {response.Content}", DebugLevel.Error);
            }

            return jobject;
        }
    }
}

/*
 * Reads folders, secrets and attachments from a Secret Server Windows-authentication REST API
 * using synchronous RestSharp calls. Authenticate installs an NTLM authenticator that each request
 * places on its own RestClient, so it has to run first. Each call builds its URL from
 * Configuration.Host plus the fixed API prefix. List calls page through results until the reported
 * total is reached. Attachment failures are logged silently and return null. Other failures throw
 * an Exception whose text usually comes from GetErrorMessage.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    public class SecretServerWinAuthReader : ISecretServerReader
    {
        /// <summary>
        /// Path prefix appended to Configuration.Host for every endpoint.
        /// </summary>
        const string BASE_URL = "/winauthwebservices/api/v1";

        public SecretServerWinAuthReader(SecretServerConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IAuthenticator Authenticator { get; set; }

        public SecretServerConfiguration Configuration { get; set; }

        public void Authenticate(bool refreshToken = false)
        {
            // The refreshToken flag is not read, and each call just replaces the authenticator
            // with a new NtlmAuthenticator.
            Authenticator = new NtlmAuthenticator();
        }

        public string GetAttachment(string secretID, string fieldName)
        {
            // Returns the field content as a string, or null for a non-numeric ID, an empty field
            // name, an invalid URL or any non-OK status. For secretID "42" and fieldName "notes"
            // the path ends in /secrets/42/fields/notes.
            if (!int.TryParse(secretID, out int id))
                return null;

            if (string.IsNullOrEmpty(fieldName))
                return null;

            if (!Uri.TryCreate(Configuration.Host + BASE_URL + $"/secrets/{id}" + $"/fields/{fieldName}", UriKind.Absolute,
                    out Uri uri))
            {
                LogManager.LogSilentError(MsgResources.TheUrlIsNotValid);
                return null;
            }

            // A new RestClient per call picks up the shared Authenticator, and nothing else is
            // kept between calls.
            var client = new RestClient(uri) { Authenticator = Authenticator };
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/octet-stream");
            IRestResponse response = client.Execute(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return response.Content;
                // A 404 is logged as an invalid URL rather than as a missing field.
                case HttpStatusCode.NotFound:
                    LogManager.LogSilentError(MsgResources.TheUrlIsNotValid);
                    return null;
                default:
                    LogManager.LogSilentError(GetErrorMessage(response
                        , SecretServerAPIContext.Attachment));
                    return null;
            }
        }

        public string GetErrorMessage(IRestResponse response, SecretServerAPIContext context)
        {
            // Picks the most specific text available. That is a generic message for no response,
            // the status description for an empty body, the page title for HTML, and otherwise the
            // JSON "message" field falling back to "error". The result is null when the title or
            // both JSON fields are missing.
            if (response == null)
            {
                return MsgResources.AnUnexpectedErrorOccured;
            }

            if (string.IsNullOrEmpty(response.Content))
            {
                return response.StatusDescription;
            }

            if (response.ContentType.StartsWith("text/html"))
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(response.Content);
                return doc.DocumentNode?.SelectSingleNode("//title")?.InnerText;
            }

            var jsonObject = SecretServerManager.TryParseContent(response, context);
            if (jsonObject == null)
            {
                return MsgResources.ThereWasAnErrorParsingTheResponse;
            }

            var message = jsonObject["message"]?.Value<string>();
            if (string.IsNullOrEmpty(message))
            {
                message = jsonObject["error"]?.Value<string>();
            }

            return message;
        }

        public FolderSummary[] GetFolders()
        {
            if (!Uri.TryCreate(Configuration.Host + BASE_URL + "/folders", UriKind.Absolute, out Uri uri))
            {
                LogManager.LogSilentError(MsgResources.TheUrlIsNotValid);
                return null;
            }

            var client = new RestClient(uri) { Authenticator = Authenticator };
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json");

            var folders = new List<FolderSummary>();
            // The first request sends no take or skip, so its page size is the server's default.
            IRestResponse response = client.Execute(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // An empty OK body returns null. Otherwise the result is the first page plus
                    // as many following pages as are needed to reach paging.Total.
                    if (string.IsNullOrEmpty(response.Content))
                        return null;

                    JObject jsonObject = SecretServerManager.TryParseContent(response, SecretServerAPIContext.Folders);
                    // A body that does not parse is an exception here, unlike in GetAttachment,
                    // which returns null.
                    if (jsonObject == null)
                        throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);

                    PagingOfFolderSummary paging = SecretServerManager.ToPagingOfFolderSummary(jsonObject);
                    folders.AddRange(paging.Records);
                    // Each extra page asks for up to 1000 records, skipping those already
                    // collected. Example: a first page of 10 with Total 2500, and later pages of
                    // 1000, 1000 and 490, gives skips of 10, 1010 and 2010 and ends at 2500
                    // records.
                    while (folders.Count < paging.Total)
                        folders.AddRange(GetNextPageFolders(uri, folders.Count));

                    return folders.ToArray();
                case HttpStatusCode.NotFound:
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                default:
                    {
                        throw new Exception(GetErrorMessage(response, SecretServerAPIContext.Folders));
                    }
            }
        }

        public FolderSummary[] GetNextPageFolders(Uri uri, int skip)
        {
            // Fetches one page, with take 1000 and the given skip, from the same URL the first
            // request used.
            var client = new RestClient(uri) { Authenticator = Authenticator };
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("take", 1000);
            request.AddParameter("skip", skip);

            var response = client.Execute(request);
            // The body is parsed before the status is checked, so an error response that does not
            // parse throws the parse message rather than a status-specific one.
            var jsonObject = SecretServerManager.TryParseContent(response, SecretServerAPIContext.NextPageFolders);
            if (jsonObject == null)
                throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    PagingOfFolderSummary paging = SecretServerManager.ToPagingOfFolderSummary(jsonObject);
                    return paging.Records;
                case HttpStatusCode.NotFound:
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                default:
                    throw new Exception(GetErrorMessage(response, SecretServerAPIContext.NextPageFolders));
            }
        }

        public SecretSummary[] GetNextPageSecrets(Uri uri, int skip, SecretRequestParameters parameters = null)
        {
            // Uses the same paging as GetNextPageFolders, and the filters are sent again on every
            // page so later pages match the first request.
            var client = new RestClient(uri) { Authenticator = Authenticator };
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("take", 1000);
            request.AddParameter("skip", skip);
            if (parameters != null)
            {
                if (parameters.FolderID.HasValue)
                    request.AddParameter("filter.folderId", parameters.FolderID);

                // The search text and exact-match flag are sent together, and only when text is
                // given. includeSubFolders is always sent once parameters exist.
                if (!string.IsNullOrEmpty(parameters.SearchText))
                {
                    request.AddParameter("filter.searchText", parameters.SearchText);
                    request.AddParameter("filter.isExactMatch", parameters.IsExactMatch);
                }

                request.AddParameter("filter.includeSubFolders", parameters.IncludeSubFolders);
            }

            var response = client.Execute(request);
            var jsonObject = SecretServerManager.TryParseContent(response, SecretServerAPIContext.NextPageSecretSummary);
            if (jsonObject == null)
                throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);

            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    PagingOfSecretSummary paging = SecretServerManager.ToPagingOfSecretSummary(jsonObject);
                    return paging.Records;
                case HttpStatusCode.NotFound:
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                default:
                    throw new Exception(GetErrorMessage(response, SecretServerAPIContext.NextPageSecretSummary));
            }
        }

        public SecretModel GetSecret(int secretID)
        {
            // Throws on an invalid URL, a 404 or any other non-OK status, and also when an OK body
            // fails to parse.
            if (!Uri.TryCreate(Configuration.Host + BASE_URL + $"/secrets/{secretID}", UriKind.Absolute,
                    out Uri uri))
            {
                throw new Amazon.Route53.Model.InvalidArgumentException(MsgResources.TheUrlIsNotValid);
            }

            var client = new RestClient(uri) { Authenticator = Authenticator };
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json");

            var response = client.Execute(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    JObject jsonObject = SecretServerManager.TryParseContent(response, SecretServerAPIContext.Secret);
                    if (jsonObject == null)
                        throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);

                    return SecretServerManager.ToSecretModel(jsonObject);
                case HttpStatusCode.NotFound:
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                default:
                    throw new Exception(GetErrorMessage(response, SecretServerAPIContext.Secret));
            }
        }

        public SecretSummary[] GetSecrets(SecretRequestParameters parameters = null)
        {
            // Follows the same first-page-then-loop pattern as GetFolders, with optional filters.
            // Unlike GetFolders, an empty OK body is not special-cased and goes to the parser.
            if (!Uri.TryCreate(Configuration.Host + BASE_URL + "/secrets", UriKind.Absolute, out Uri uri))
            {
                throw new Amazon.Route53.Model.InvalidArgumentException(MsgResources.TheUrlIsNotValid);
            }

            var client = new RestClient(uri) { Authenticator = Authenticator };
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json");
            if (parameters != null)
            {
                if (parameters.FolderID != null)
                    request.AddParameter("filter.folderId", parameters.FolderID);

                if (!string.IsNullOrEmpty(parameters.SearchText))
                {
                    request.AddParameter("filter.searchText", parameters.SearchText);
                    request.AddParameter("filter.isExactMatch", parameters.IsExactMatch);
                }

                request.AddParameter("filter.includeSubFolders", parameters.IncludeSubFolders);
            }

            var secrets = new List<SecretSummary>();
            IRestResponse response = client.Execute(request);
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    JObject jsonObject = SecretServerManager.TryParseContent(response, SecretServerAPIContext.SecretSummary);
                    if (jsonObject == null)
                        throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);

                    PagingOfSecretSummary paging = SecretServerManager.ToPagingOfSecretSummary(jsonObject);
                    secrets.AddRange(paging.Records);
                    while (secrets.Count < paging.Total)
                        secrets.AddRange(GetNextPageSecrets(uri, secrets.Count, parameters));

                    return secrets.ToArray();
                case HttpStatusCode.NotFound:
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                default:
                    {
                        throw new Exception(GetErrorMessage(response, SecretServerAPIContext.SecretSummary));
                    }
            }
        }
    }
}

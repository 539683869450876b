/*
 * Reads folders, secrets and attachments from a Secret Server REST API using an OAuth2 token.
 * Authenticate either reuses an authenticator cached by SecretServerManager or posts credentials,
 * and an optional one-time code, to the token endpoint. It then stores the result in Authenticator
 * and registers it with the manager. Each read method builds an absolute URL from
 * Configuration.Host plus a fixed path and sends it with whatever Authenticator currently holds.
 * On a 403 whose message reports an expired token, the method calls Authenticate(true) and repeats
 * the request. List reads fetch pages of 1000 and keep requesting with a growing skip until the
 * server's reported total is reached.
 */
namespace Daldevel.RemoteDesktopManager.Business.SecretServer
{
    using Amazon.Route53.Model;
    using Daldevel.RemoteDesktopManager.Kernel;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Newtonsoft.Json.Linq;
    using RestSharp;
    using RestSharp.Authenticators;
    using System;
    using System.Collections.Generic;
    using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

    public class SecretServerTokenReader : ISecretServerReader
    {
        /// <summary>
        /// Appended directly to Configuration.Host with no separator, so a host value H yields
        /// H/oauth2/token; the host is expected to carry scheme and authority.
        /// </summary>
        private const string AUTH_URL = "/oauth2/token";
        /// <summary>
        /// Prefix for every data endpoint; a host value H plus "/secrets/5" becomes
        /// H/api/v1/secrets/5.
        /// </summary>
        private const string BASE_URL = "/api/v1";

        public SecretServerTokenReader(SecretServerConfiguration configuration)
        {
            this.Configuration = configuration;
        }

        /// <summary>
        /// Set by Authenticate and read by every request method when it builds its RestClient; the
        /// same instance is shared through SecretServerManager's cache.
        /// </summary>
        public IAuthenticator Authenticator { get; set; }

        public SecretServerConfiguration Configuration { get; set; }

        /// <summary>
        /// Passing true skips the cache and always requests a new token; the read methods pass true
        /// when the server reports an expired token. Failures surface as exceptions, including
        /// UserCancelConnectionException when a prompt is dismissed.
        /// </summary>
        public void Authenticate(bool refreshToken = false)
        {
            // The cache is consulted only for a non-refresh call outside OTP mode, so in OTP mode
            // every call prompts for a new code and posts to the token endpoint.
            if (!refreshToken && this.Configuration.TwoFactorMode != Daldevel.RemoteDesktopManager.SecretServerTwoFactorMode.OTP && SecretServerManager.AuthenticatorExists(this))
            {
                this.Authenticator = SecretServerManager.GetAuthenticator(this);
                return;
            }

            Uri uri;
            // A Host that cannot form an absolute URI fails here with InvalidArgumentException
            // before any prompt or network call.
            if (!Uri.TryCreate(string.Format("{0}{1}", this.Configuration.Host, AUTH_URL), UriKind.Absolute, out uri))
            {
                throw new InvalidArgumentException(MsgResources.TheUrlIsNotValid);
            }

            var username = this.Configuration.Username;
            var domain = this.Configuration.Domain;
            // The stored SecureString is turned into a plain string because it is sent as a form
            // field below.
            var password = StringUtils.FromSecureString(this.Configuration.Password);
            // The login dialog opens when the configuration demands it or holds no username; it is
            // prefilled with the stored values, and its answers replace them for this request
            // only, without being written back to Configuration.
            if (this.Configuration.AlwaysAskPassword || string.IsNullOrEmpty(this.Configuration.Username))
            {
                var result = UIService.ShowSecretServerLogin(username, domain, password);
                if (result.Cancel)
                {
                    throw new UserCancelConnectionException();
                }

                username = result.UserName;
                domain = result.Domain;
                password = result.Password;
            }

            var client = new RestClient(uri);
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

            IRestResponse response;
            // Only OTP and EmailCode add a code; every other mode posts plain credentials with no
            // OTP header.
            switch (this.Configuration.TwoFactorMode)
            {
                case Daldevel.RemoteDesktopManager.SecretServerTwoFactorMode.OTP:
                case Daldevel.RemoteDesktopManager.SecretServerTwoFactorMode.EmailCode:
                    var otpCode = UIService.ShowSecretServerTwoFactorLogin();
                    // A null or empty code from the prompt is treated the same as a cancelled
                    // login.
                    if (string.IsNullOrEmpty(otpCode))
                    {
                        throw new UserCancelConnectionException();
                    }

                    request.AddHeader("OTP", otpCode);
                    break;
            }

            request.AddParameter("username", string.IsNullOrEmpty(domain) ? username : string.Format(@"{0}\{1}", domain, username));
            request.AddParameter("password", password);
            request.AddParameter("grant_type", "password");
            response = client.Execute(request);
            // Only OK produces an authenticator; every other status throws, so Authenticator keeps
            // its previous value after a failed call.
            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    var jResult = SecretServerManager.TryParseContent(response, SecretServerAPIContext.Authenticate);
                    if (jResult == null)
                    {
                        throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);
                    }

                    // A missing access_token or token_type field becomes an empty string rather
                    // than failing, so a malformed but parseable reply still yields an
                    // authenticator.
                    this.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(jResult["access_token"]?.ToString() ?? string.Empty, jResult["token_type"]?.ToString() ?? string.Empty);
                    // Registering here is what lets a later Authenticate(false) take the cached
                    // path at the top of this method.
                    SecretServerManager.AddAuthenticator(this);
                    break;
                case System.Net.HttpStatusCode.NotFound:
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                case System.Net.HttpStatusCode.InternalServerError:
                    // For a server error, the detailed server message is only logged and the user
                    // sees a generic message.
                    LogManager.LogSilentError(this.GetErrorMessage(response, SecretServerAPIContext.Authenticate), true);
                    throw new Exception(MsgResources.ThereWasAnInternalErrorInYourSecretServerApplication);
                default:
                    throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.Authenticate));
            }
        }

        /// <summary>
        /// Returns null instead of throwing for bad input, 404 and other errors, logging silently
        /// in most cases. An exception thrown by Authenticate during a retry still propagates out
        /// of this method.
        /// </summary>
        public string GetAttachment(string secretID, string fieldName)
        {
            // A non-numeric ID or an empty field name returns null before any URL is built or
            // request sent.
            if (!int.TryParse(secretID, out var secretIDInt))
            {
                return null;
            }

            if (string.IsNullOrEmpty(fieldName))
            {
                return null;
            }

            Uri uri;
            // The field name is inserted into the path as given, without escaping, between the
            // secret ID and the end of the URL.
            if (!Uri.TryCreate(string.Format("{0}{1}{2}", this.Configuration.Host, BASE_URL, string.Format("/secrets/{0}/fields/{1}", secretIDInt, fieldName)), UriKind.Absolute, out uri))
            {
                LogManager.LogSilentError(MsgResources.TheUrlIsNotValid, true);
                return null;
            }

            // The loop repeats only after a successful Authenticate(true); every other outcome
            // returns, so it ends after at most one retry per expired-token reply.
            while (true)
            {
                var client = new RestClient(uri);
                client.Authenticator = this.Authenticator;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Content-Type", "application/octet-stream");
                var response = client.Execute(request);
                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.NotFound:
                        LogManager.LogSilentError(MsgResources.TheUrlIsNotValid, true);
                        return null;
                    case System.Net.HttpStatusCode.OK:
                        // The body is returned as the response's string content.
                        return response.Content;
                    case System.Net.HttpStatusCode.Forbidden:
                        if (!IsTokenExpired(response, SecretServerAPIContext.GetAttachment))
                        {
                            LogManager.LogSilentError(this.GetErrorMessage(response, SecretServerAPIContext.GetAttachment), true);
                            return null;
                        }

                        this.Authenticate(true);
                        break;
                    default:
                        LogManager.LogSilentError(this.GetErrorMessage(response, SecretServerAPIContext.GetAttachment), true);
                        return null;
                }
            }
        }

        /// <summary>
        /// Tries sources in a fixed order: no response gives a generic text; an empty body gives
        /// the transport error or else the status description; an HTML body gives the first h1
        /// inside body; otherwise the JSON message field, falling back to error. The result can be
        /// null when the HTML has no such heading or the JSON has neither field.
        /// </summary>
        public string GetErrorMessage(IRestResponse response, SecretServerAPIContext context)
        {
            if (response == null)
            {
                return MsgResources.AnUnexpectedErrorOccured;
            }

            // An empty body usually means the request failed before a reply arrived, so
            // RestSharp's ErrorMessage is preferred over the status text.
            if (string.IsNullOrEmpty(response.Content))
            {
                if (!string.IsNullOrEmpty(response.ErrorMessage))
                {
                    return response.ErrorMessage;
                }

                return response.StatusDescription;
            }

            if (response.ContentType.StartsWith("text/html"))
            {
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(response.Content);
                return doc.DocumentNode?.SelectSingleNode("//body//h1")?.InnerText;
            }

            var jResult = SecretServerManager.TryParseContent(response, context);
            if (jResult == null)
            {
                return MsgResources.ThereWasAnErrorParsingTheResponse;
            }

            // message is tried before error, and IsTokenExpired below checks the same two fields
            // in the same order.
            var content = jResult["message"]?.Value<string>();
            if (string.IsNullOrEmpty(content))
            {
                content = jResult["error"]?.Value<string>();
            }

            return content;
        }

        /// <summary>
        /// Returns every folder visible to the token. Only the first page retries after an expired
        /// token; later pages go through GetNextPageFolders, which throws instead.
        /// </summary>
        public FolderSummary[] GetFolders()
        {
            Uri uri;
            if (!Uri.TryCreate(string.Format("{0}{1}{2}", this.Configuration.Host, BASE_URL, "/folders"), UriKind.Absolute, out uri))
            {
                throw new InvalidArgumentException(MsgResources.TheUrlIsNotValid);
            }

            while (true)
            {
                // The list is rebuilt on each pass, so a retry after re-authentication starts with
                // an empty collection.
                var folders = new List<FolderSummary>();
                var client = new RestClient(uri);
                client.Authenticator = this.Authenticator;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("take", 1000);
                var response = client.Execute(request);
                // The body is parsed before the status is checked, so if TryParseContent returns
                // null the parse error is thrown whatever the status code.
                var jResult = SecretServerManager.TryParseContent(response, SecretServerAPIContext.GetFolders);
                if (jResult == null)
                {
                    throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);
                }

                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.NotFound:
                        throw new Exception(MsgResources.TheUrlIsNotValid);
                    case System.Net.HttpStatusCode.OK:
                        var paging = SecretServerManager.ToPagingOfFolderSummary(jResult);
                        folders.AddRange(paging.Records);
                        // Paging by count: with a total of 2500, the first page gives 1000, then
                        // skip 1000 brings it to 2000 and skip 2000 to 2500, where the loop stops.
                        while (folders.Count < paging.Total)
                        {
                            folders.AddRange(this.GetNextPageFolders(uri, folders.Count));
                        }

                        return folders.ToArray();
                    case System.Net.HttpStatusCode.Forbidden:
                        if (!IsTokenExpired(response, SecretServerAPIContext.GetFolders))
                        {
                            throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.GetFolders));
                        }

                        this.Authenticate(true);
                        break;
                    default:
                        throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.GetFolders));
                }
            }
        }

        /// <summary>
        /// Fetches one page of folders from the same URI used for the first page, offset by skip.
        /// It has no expired-token retry, so any non-OK reply throws to the caller.
        /// </summary>
        public FolderSummary[] GetNextPageFolders(Uri uri, int skip)
        {
            var client = new RestClient(uri);
            client.Authenticator = this.Authenticator;
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("take", 1000);
            request.AddParameter("skip", skip);
            var response = client.Execute(request);
            var jResult = SecretServerManager.TryParseContent(response, SecretServerAPIContext.GetNextPageFolders);
            if (jResult == null)
            {
                throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);
            }

            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    return SecretServerManager.ToPagingOfFolderSummary(jResult)?.Records;
                case System.Net.HttpStatusCode.NotFound:
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                default:
                    throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.GetNextPageFolders));
            }
        }

        /// <summary>
        /// Callers pass the same parameters used for the first page so each page is filtered like
        /// the one that reported the total.
        /// </summary>
        public SecretSummary[] GetNextPageSecrets(Uri uri, int skip, SecretRequestParameters parameters = null)
        {
            var client = new RestClient(uri);
            client.Authenticator = this.Authenticator;
            var request = new RestRequest(Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("take", 1000);
            request.AddParameter("skip", skip);
            if (parameters != null)
            {
                if (parameters.FolderID.HasValue)
                {
                    request.AddParameter("filter.folderId", parameters.FolderID);
                }

                // isExactMatch is sent only together with a search text, while includeSubFolders
                // is sent whenever parameters is non-null.
                if (!string.IsNullOrEmpty(parameters.SearchText))
                {
                    request.AddParameter("filter.searchText", parameters.SearchText);
                    request.AddParameter("filter.isExactMatch", parameters.IsExactMatch);
                }

                request.AddParameter("filter.includeSubFolders", parameters.IncludeSubFolders);
            }

            var response = client.Execute(request);
            var jResult = SecretServerManager.TryParseContent(response, SecretServerAPIContext.GetNextPageSecrets);
            if (jResult == null)
            {
                throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);
            }

            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    return SecretServerManager.ToPagingOfSecretSummary(jResult)?.Records;
                case System.Net.HttpStatusCode.NotFound:
                    throw new Exception(MsgResources.TheUrlIsNotValid);
                default:
                    throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.GetNextPageSecrets));
            }
        }

        /// <summary>
        /// Loads a full secret by numeric ID and converts the JSON through
        /// SecretServerManager.ToSecretModel. It retries once per expired-token reply like the
        /// other single-request readers.
        /// </summary>
        public SecretModel GetSecret(int secretID)
        {
            Uri uri;
            if (!Uri.TryCreate(string.Format("{0}{1}{2}", this.Configuration.Host, BASE_URL, string.Format("/secrets/{0}", secretID)), UriKind.Absolute, out uri))
            {
                throw new InvalidArgumentException(MsgResources.TheUrlIsNotValid);
            }

            while (true)
            {
                var client = new RestClient(uri);
                client.Authenticator = this.Authenticator;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Content-Type", "application/json");
                var response = client.Execute(request);
                var jResult = SecretServerManager.TryParseContent(response, SecretServerAPIContext.GetSecret);
                if (jResult == null)
                {
                    throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);
                }

                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.NotFound:
                        throw new Exception(MsgResources.TheUrlIsNotValid);
                    case System.Net.HttpStatusCode.OK:
                        return SecretServerManager.ToSecretModel(jResult);
                    case System.Net.HttpStatusCode.Forbidden:
                        if (!IsTokenExpired(response, SecretServerAPIContext.GetSecret))
                        {
                            throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.GetSecret));
                        }

                        this.Authenticate(true);
                        break;
                    default:
                        throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.GetSecret));
                }
            }
        }

        /// <summary>
        /// Returns all secrets matching the optional filters, paging in steps of 1000. A null
        /// parameters value sends only the page size, with no filter fields.
        /// </summary>
        public SecretSummary[] GetSecrets(SecretRequestParameters parameters = null)
        {
            Uri uri;
            if (!Uri.TryCreate(string.Format("{0}{1}{2}", this.Configuration.Host, BASE_URL, "/secrets"), UriKind.Absolute, out uri))
            {
                throw new InvalidArgumentException(MsgResources.TheUrlIsNotValid);
            }

            while (true)
            {
                // Recreated on every pass so records from an attempt that ended in
                // re-authentication are not kept.
                var lst = new List<SecretSummary>();
                var client = new RestClient(uri);
                client.Authenticator = this.Authenticator;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Content-Type", "application/json");
                request.AddParameter("take", 1000);
                if (parameters != null)
                {
                    if (parameters.FolderID.HasValue)
                    {
                        request.AddParameter("filter.folderId", parameters.FolderID);
                    }

                    if (!string.IsNullOrEmpty(parameters.SearchText))
                    {
                        request.AddParameter("filter.searchText", parameters.SearchText);
                        request.AddParameter("filter.isExactMatch", parameters.IsExactMatch);
                    }

                    request.AddParameter("filter.includeSubFolders", parameters.IncludeSubFolders);
                }

                var response = client.Execute(request);
                var jResult = SecretServerManager.TryParseContent(response, SecretServerAPIContext.GetSecrets);
                if (jResult == null)
                {
                    throw new Exception(MsgResources.ThereWasAnErrorParsingTheResponse);
                }

                switch (response.StatusCode)
                {
                    case System.Net.HttpStatusCode.NotFound:
                        throw new Exception(MsgResources.TheUrlIsNotValid);
                    case System.Net.HttpStatusCode.OK:
                        var paging = SecretServerManager.ToPagingOfSecretSummary(jResult);
                        lst.AddRange(paging.Records);
                        while (lst.Count < paging.Total)
                        {
                            // The running count doubles as the skip, and the same filters are
                            // forwarded so the following pages match the first one.
                            lst.AddRange(this.GetNextPageSecrets(uri, lst.Count, parameters));
                        }

                        return lst.ToArray();
                    case System.Net.HttpStatusCode.Forbidden:
                        if (!IsTokenExpired(response, SecretServerAPIContext.GetSecrets))
                        {
                            throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.GetSecrets));
                        }

                        this.Authenticate(true);
                        break;
                    default:
                        throw new Exception(this.GetErrorMessage(response, SecretServerAPIContext.GetSecrets));
                }
            }
        }

        /// <summary>
        /// An unparseable body returns false, so callers treat the 403 as a plain error and throw
        /// or log instead of re-authenticating.
        /// </summary>
        private static bool IsTokenExpired(IRestResponse response, SecretServerAPIContext context)
        {
            var jResult = SecretServerManager.TryParseContent(response, context);
            if (jResult == null)
            {
                return false;
            }

            var content = jResult["message"]?.Value<string>();
            if (string.IsNullOrEmpty(content))
            {
                content = jResult["error"]?.Value<string>();
            }

            // The match is an ordinal, case-sensitive substring test on "expired token"; a message
            // worded differently is not seen as an expired token.
            return !string.IsNullOrEmpty(content) && content.Contains("expired token");
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Web;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.Server.Pam.Dto;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class ProtocolHandlerManager
    {
        /// <summary>
        /// Carries every value ParseUri reads from a link; a field whose parameter is absent holds
        /// an empty string rather than null.
        /// </summary>
        public class ProtocolHandlerResult
        {
            public string DataSourceID { get; set; }
            public string ConnectionID { get; set; }
            public string TabPage { get; set; }
            public string TabTitle { get; set; }
            public string CredentialID { get; set; }
            public string DynamicCredentialID { get; set; }
            public string HostName { get; set; }
            public string PortText { get; set; }
            public string UserName { get; set; }
            public string Domain { get; set; }
            public string Repository { get; set; }
            public string Department { get; set; }
            public string Filter { get; set; }
            public SecureString Password { get; set; }
            public ProtocolHandlerAction Action { get; set; }
            public string TemplateID { get; set; }
            public string RDGateway { get; set; }
            public string CustomField1 { get; set; }
            public string CustomField2 { get; set; }
            public string CustomField3 { get; set; }
            public string CustomField4 { get; set; }
            public string CustomField5 { get; set; }
        }

        public static string GenerateUriAction(ProtocolHandlerAction action, string parameter = null)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                return $"rdm://{action}?parameter={parameter}";
            }

            return $"rdm://{action}";
        }

        public static string GeneratePamCheckoutUri(PamCheckout pamCheckout, ProtocolHandlerAction action)
        {
	        if (pamCheckout == null)
		        return string.Empty;

	        // Only Approve and CheckIn have a path; any other action gives an empty path and so an
	        // empty result.
	        var path = action == ProtocolHandlerAction.Approve ? "approvePAM" : action == ProtocolHandlerAction.CheckIn ? "checkInPAM" : string.Empty;

			if(string.IsNullOrEmpty(path))
				return string.Empty;

			return $"rdm://{path}?pamCheckoutID={pamCheckout.ID}";
        }

        public static string GenerateAccessRequestUri(ProtocolHandlerAction action, string accessRequestID)
        {
            return $"rdm://{action}?accessrequestID={accessRequestID}";
        }

        public static string GenerateUri(Connection connection, ProtocolHandlerAction action)
        {
            if (connection == null)
                return String.Empty;

            string protocol;

            switch (action)
            {
                case ProtocolHandlerAction.Edit: protocol = "edit"; break;
                case ProtocolHandlerAction.View: protocol = "view"; break;
                case ProtocolHandlerAction.Select: protocol = "select"; break;
                // Any action other than Edit, View or Select produces an "open" link.
                default: protocol = "open"; break;
            }

            if (connection.IsTemplate)
            {
                // A template link carries the template id and a literal "Host=?" instead of a
                // repository and session.
                return $"rdm://{protocol}?DataSource={DataSourceManager.DBID}&Template={connection.ID}&Host=?";
            }

            string repository = ConnectionManager.DataSource.RepositoryID;

            if (connection.IsPrivate)
            {
                // Private entries use the current user's info id as the repository instead of the
                // data source repository.
                repository = SecurityManager.UserInfoIDValue;
            }

            return $"rdm://{protocol}?DataSource={DataSourceManager.DBID}&Repository={repository}&Session={connection.ID}";
        }

        public static string GenerateFilterUri(string value)
        {
            if (string.IsNullOrEmpty(value))
                return String.Empty;

            // The value is appended without escaping, so it must already be valid in a URI.
            return "rdm://action?Filter=" + value;
        }

        private static ProtocolHandlerResult ParseUri(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            // The whole string is URL-decoded first, and GetParameter decodes each value again
            // later.
            value = HtmlUtils.UrlDecode(value);
            value = value.TrimEnd('/');
            // Backslashes and spaces are re-encoded after decoding so that
            // Uri.IsWellFormedUriString accepts the link.
            value = value.Replace(@"\", "%5C");
            value = value.Replace(" ", "%20");

            //Little hack to support unescape character in the filter but at the same time keep this character as double quote with the protocol hyperlink
            const string pattern = @"Filter=""((?!"").)*""";
            // The pattern matches Filter="..." with no quote inside. All quotes are removed from
            // the match and it is put back, so Filter="web%20server" becomes Filter=web%20server.
            // With no match, Match gives an empty string and Replace leaves the value unchanged.
            string matchValue = System.Text.RegularExpressions.Regex.Match(value, pattern).ToString().Replace(@"""", @"");
            value = System.Text.RegularExpressions.Regex.Replace(value, pattern, matchValue);

            if (!Uri.IsWellFormedUriString(value, UriKind.Absolute))
                return null;

            Uri url = new Uri(value);

            Dictionary<string, string> parameters = ParseQueryString(url.Query);
            ProtocolHandlerAction action = ProtocolHandlerAction.None;
            string host = url.Host.ToUpperInvariant();

            string startToken = host == "DROPBOXLOGIN" ? "access_token=" : "?code=";
            string detectUrlWithoutReplace = url.ToString();
            int tokenIndex = url.ToString().IndexOf(startToken, StringComparison.Ordinal);

            switch (host)
            {
                case "OPEN": action = ProtocolHandlerAction.Open; break;
                case "FIND": action = ProtocolHandlerAction.Find; break;
                case "VIEW": action = ProtocolHandlerAction.View; break;
                case "EDIT": action = ProtocolHandlerAction.Edit; break;
                case "SELECT": action = ProtocolHandlerAction.Select; break;
                case "TOPICUSLOGIN": return null;
                case "DROPBOXLOGIN":
                    if (tokenIndex < 0)
                        return null;

                    // The access token runs from just after "access_token=" up to the next "&".
                    string dropboxAccessToken = detectUrlWithoutReplace.SafeSubstring(tokenIndex + startToken.Length);
                    dropboxAccessToken = dropboxAccessToken.SafeSubstring(0, dropboxAccessToken.IndexOf("&", StringComparison.Ordinal));

                    startToken = "state=";
                    tokenIndex = url.ToString().IndexOf(startToken, StringComparison.Ordinal);

                    if (tokenIndex < 0)
                        return null;

                    string dropboxOAuth2State = detectUrlWithoutReplace.SafeSubstring(tokenIndex + startToken.Length);
                    int andIndex = dropboxOAuth2State.IndexOf("&", StringComparison.Ordinal);

                    // When state is the last parameter there is no "&" after it, so the value runs
                    // to the end of the string.
                    dropboxOAuth2State = dropboxOAuth2State.SafeSubstring(0, andIndex == -1 ? dropboxOAuth2State.Length : andIndex);

                    // A state that differs from the one DropBoxManager generated is logged and
                    // rejected, and the token is not stored.
                    if (dropboxOAuth2State != DropBoxManager.OAuth2State)
                    {
                        LogManager.LogSilentError("Dropbox - Received OAuth state differs from the requests state", true);
                        return null;
                    }

                    DropBoxManager.DropboxAccessToken = dropboxAccessToken;
                    // A Dropbox redirect never produces a result, so Process ignores it after the
                    // token is stored.
                    return null;
            }

            // Hosts not listed in the switch leave the action as None and are rejected.
            if (action == ProtocolHandlerAction.None)
                return null;

            ProtocolHandlerResult result = new ProtocolHandlerResult();
            result.Action = action;

            result.DataSourceID = DataSourceManager.FindDataSourceIDByDBID(GetParameter(parameters, "DATASOURCE"));
            result.Department = GetParameter(parameters, "DEPARTMENT");
            result.Repository = GetParameter(parameters, "REPOSITORY");
            result.ConnectionID = GetParameter(parameters, "SESSION");
            result.CredentialID = GetParameter(parameters, "CREDENTIAL");
            result.DynamicCredentialID = GetParameter(parameters, "DYNAMICCREDENTIAL");
            result.TemplateID = GetParameter(parameters, "TEMPLATE");
            result.RDGateway = GetParameter(parameters, "RDGATEWAY");

            // HOSTNAME is read only when HOST is absent or empty.
            result.HostName = GetParameter(parameters, "HOST");
            if (string.IsNullOrEmpty(result.HostName))
                result.HostName = GetParameter(parameters, "HOSTNAME");

            result.PortText = GetParameter(parameters, "PORT");
            result.UserName = GetParameter(parameters, "USERNAME");
            result.Domain = GetParameter(parameters, "DOMAIN");
            result.Password = GetParameter(parameters, "PASSWORD").ToSecureString();
            result.TabPage = GetParameter(parameters, "TABPAGE");
            result.CustomField1 = GetParameter(parameters, "CUSTOMFIELD1");
            result.CustomField2 = GetParameter(parameters, "CUSTOMFIELD2");
            result.CustomField3 = GetParameter(parameters, "CUSTOMFIELD3");
            result.CustomField4 = GetParameter(parameters, "CUSTOMFIELD4");
            result.CustomField5 = GetParameter(parameters, "CUSTOMFIELD5");
            result.TabTitle = GetParameter(parameters, "TITLE");

            // A non-empty TABTITLE replaces the TITLE value.
            string t = GetParameter(parameters, "TABTITLE");
            if (!string.IsNullOrEmpty(t))
                result.TabTitle = t;

            result.Filter = GetParameter(parameters, "FILTER");

            return result;
        }

        public static string ExtractDataSourceUrlOpenParameter(Uri url)
        {
            return ExtractUrlOpenParameter(url, "datasource");
        }

        public static string ExtractRepositoryUrlOpenParameter(Uri url)
        {
            return ExtractUrlOpenParameter(url, "repository");
        }

        public static string ExtractPAMCredentialOpenParameter(Uri url)
        {
            return ExtractUrlOpenParameter(url, "pamcheckoutid");
        }

        public static string ExtractAccessRequestIDParameter(Uri url)
        {
            return ExtractUrlOpenParameter(url, "accessrequestID");
        }

        public static string ExtractSessionUrlOpenParameter(Uri url)
        {
            return ExtractUrlOpenParameter(url, "session");
        }

        public static string ExtractUrlDefaultParameter(Uri url)
        {
            return ExtractUrlOpenParameter(url, "parameter");
        }

        private static string ExtractUrlOpenParameter(Uri url, string paramName)
        {
            if (url == null)
                return string.Empty;

            // Splits the query into key=value items and takes the first whose lower-cased text
            // starts with paramName. With query "?DataSource=abc&Session=42" and "session", the
            // item is "Session=42" and the result is "42". The value is returned without
            // URL-decoding.
            string[] values = url.Query.Replace("?", string.Empty).Split('&');
            int id = GetParameterIndex(values, paramName);

            if (id < 0)
                return string.Empty;

            values = values[id].Split('=');
            // An item without "=" yields an empty string, as does an absent parameter.
            if (ArrayUtils.IsNullOrEmpty(values) || values.Length < 2)
                return string.Empty;

            return values[1];
        }

        private static Dictionary<string, string> ParseQueryString(string query)
        {
            // Keys are upper-cased, which is why ParseUri looks them up in upper case.
            string[] rawParameters = query.Substring(query.IndexOf("?", StringComparison.Ordinal) + 1).Split('&');
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            foreach (string parameter in rawParameters)
            {
                string[] keyValue = parameter.Split('=');
                // Only items with exactly one "=" are kept, so "a=b=c" and a bare "flag" are
                // dropped; a repeated key makes Dictionary.Add throw ArgumentException.
                if (keyValue.Length == 2)
                {
                    parameters.Add(keyValue[0].ToUpper(), keyValue[1]);
                }
            }

            return parameters;
        }

        private static int GetParameterIndex(string[] values, string paramName)
        {
            for (int i = 0; i < values.Length; i++)
            {
                // This is a prefix test, so "session" would also match an item such as
                // "sessionx=1".
                if (values[i].ToLower().StartsWith(paramName.ToLowerInvariant()))
                {
                    return i;
                }
            }
            return -1;
        }

        private static string GetParameter(Dictionary<string, string> parameters, string property, bool decode = true)
        {
            if (!parameters.ContainsKey(property))
                return string.Empty;

            if (!decode)
                return parameters[property];

            return HtmlUtils.UrlDecode(parameters[property]);
        }

        public static int? Process(string argument)
        {
            var parameters = ParseUri(argument);

            // && binds tighter than ||, so the link is rejected when parsing failed or when data
            // source, session, template, filter and host name are all empty.
            if (parameters == null || string.IsNullOrEmpty(parameters.DataSourceID) && string.IsNullOrEmpty(parameters.ConnectionID) &&
                    string.IsNullOrEmpty(parameters.TemplateID) && string.IsNullOrEmpty(parameters.Filter) && string.IsNullOrEmpty(parameters.HostName))
            {
                return null;
            }

            //Assign Override parameter to the connection
            AutoOpenManager.Action = parameters.Action;
            // The values are written to AutoOpenManager's static properties, replacing whatever an
            // earlier link left there.
            AutoOpenManager.DataSourceID = parameters.DataSourceID.ToGuid();

            // A single session id becomes a one-element array.
            AutoOpenManager.ConnectionIDs = new Guid[] { parameters.ConnectionID.ToGuid() };

            AutoOpenManager.CredentialID = parameters.CredentialID;
            AutoOpenManager.DynamicCredentialID = parameters.DynamicCredentialID;
            AutoOpenManager.Department = parameters.Department;
            AutoOpenManager.Repository = parameters.Repository;
            AutoOpenManager.HostName = parameters.HostName;
            AutoOpenManager.PortText = parameters.PortText;
            AutoOpenManager.UserName = parameters.UserName;
            AutoOpenManager.Domain = parameters.Domain;
            AutoOpenManager.Password = parameters.Password;
            AutoOpenManager.RDGateway = parameters.RDGateway;
            AutoOpenManager.TabPageText = parameters.TabPage;
            AutoOpenManager.TabTitle = parameters.TabTitle;

            AutoOpenManager.TemplateID = parameters.TemplateID;
            AutoOpenManager.Filter = parameters.Filter;

            AutoOpenManager.CustomField1 = parameters.CustomField1;
            AutoOpenManager.CustomField2 = parameters.CustomField2;
            AutoOpenManager.CustomField3 = parameters.CustomField3;
            AutoOpenManager.CustomField4 = parameters.CustomField4;
            AutoOpenManager.CustomField5 = parameters.CustomField5;

            // Both paths return null, so callers get no value back; the effect is the
            // AutoOpenManager state set above.
            return null;
        }
    }
}

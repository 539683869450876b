using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// Opens web pages in the user's browser, reads web resources when they changed, and finds what a web entry's
    /// auto-fill and one-time password settings point to.
    /// </summary>
    public static class WebBrowserService
    {
        #region Methods
        /// <summary>
        /// The private vault's OTP credential entry that the web entry's search string names.
        /// </summary>
        public static Connection FindOTPPrivateVaultSearch(IWebConnection webConnection)
        {
            var id = PrivateConnectionService.FindConnectionIDByName(webConnection.OTPPrivateVaultSearchString, ConnectionType.Credential, CredentialResolverConnectionType.OTP)?.GetConnectionID(true);
            return string.IsNullOrEmpty(id) ? null : EngineCurrencyManager.PrivateVaultEngine?.FindConnection(id);
        }

        /// <summary>
        /// Fills the sign-in form of the page with the web entry's user name and password (in the fields its settings name, else
        /// the first password field and the text field before it), then submits it unless it was already submitted.
        /// </summary>
        public static void FillAutoLogin(Action<string> runScript, IWebConnection webConnection, Connection connection, bool alreadySubmitted, out bool submitted)
        {
            submitted = false;

            if (runScript == null || webConnection == null || !webConnection.CanAutoFill)
            {
                return;
            }

            var web = webConnection as WebConnection;
            string script = string.Format(
                "(function(){{" +
                "function f(id,sel){{var e=id?document.getElementById(id)||document.getElementsByName(id)[0]:null;return e||(sel?document.querySelector(sel):null);}}" +
                "var p=f({1},'input[type=password]');" +
                "var u=f({0},null);" +
                "if(!u&&p&&p.form){{var i=Array.prototype.slice.call(p.form.querySelectorAll('input[type=text],input[type=email],input:not([type])'));u=i.length?i[0]:null;}}" +
                "if(u){{u.value={3};u.dispatchEvent(new Event('input',{{bubbles:true}}));}}" +
                "if(p){{p.value={4};p.dispatchEvent(new Event('input',{{bubbles:true}}));}}" +
                "if({5}&&p){{var s=f({2},null);if(s){{s.click();}}else if(p.form){{p.form.submit();}}}}" +
                "}})();",
                ToJavaScriptString(web?.UserNameControlId),
                ToJavaScriptString(web?.PasswordControlId),
                ToJavaScriptString(web?.SubmitControlId),
                ToJavaScriptString(webConnection.WebBrowserUserName),
                ToJavaScriptString(webConnection.WebBrowserPassword),
                alreadySubmitted ? "false" : "true");

            runScript(script);
            submitted = !alreadySubmitted;
        }

        /// <summary>
        /// The address with the credentials of HTTP basic authentication in it: scheme://[domain\]user:password@host/...
        /// </summary>
        public static string InsertBasicAuthentication(string url, string userName, string domain, string password, bool urlEncode)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(userName))
            {
                return url;
            }

            string user = string.IsNullOrEmpty(domain) ? userName : domain + "\\" + userName;

            if (urlEncode)
            {
                user = Uri.EscapeDataString(user);
                password = Uri.EscapeDataString(password ?? string.Empty);
            }

            int schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
            string scheme = schemeEnd >= 0 ? url.Substring(0, schemeEnd + 3) : "http://";
            string rest = schemeEnd >= 0 ? url.Substring(schemeEnd + 3) : url;

            return scheme + user + ":" + (password ?? string.Empty) + "@" + rest;
        }

        public static ConnectionResult OpenBrowser(string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + url.Replace("\"", "%22") + "\"") { UseShellExecute = false });
            }

            return new ConnectionResult();
        }

        /// <summary>
        /// The resource's bytes when it changed after <paramref name="lastModifiedUtc"/>; no bytes when it didn't (HTTP 304).
        /// </summary>
        public static ModifiedSinceResponse ReadBytesFromWebIfModifiedSince(string url, DateTime lastModifiedUtc)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.IfModifiedSince = lastModifiedUtc.ToLocalTime();
            ProxyService.ApplyProxy(request);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return new ModifiedSinceResponse { Bytes = memory.ToArray(), LastModifiedUtc = response.LastModified.ToUniversalTime(), Modified = true };
                }
            }
            catch (WebException exception) when ((exception.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotModified)
            {
                return new ModifiedSinceResponse { LastModifiedUtc = lastModifiedUtc, Modified = false };
            }
        }

        /// <summary>
        /// The custom auto-fill fields of a web entry: its own, else those of the data entry it was made from.
        /// </summary>
        public static void ResolveCustomAutoFillSettings(Connection connection)
        {
            if (connection.Web.CustomAutoFillHtmlItems == null || connection.Web.CustomAutoFillHtmlItems.Length == 0)
            {
                connection.Web.CustomAutoFillHtmlItems = connection.DataEntry.CustomAutoFillHtmlItems;
            }
        }

        private static string ToJavaScriptString(string value)
        {
            if (value == null)
            {
                return "null";
            }

            return "'" + value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n").Replace("<", "\\x3c") + "'";
        }
        #endregion
    }
}

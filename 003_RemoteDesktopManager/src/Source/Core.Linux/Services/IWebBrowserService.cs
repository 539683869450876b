/*
 * Contract for opening URLs in a browser, from a bare URL, a chosen browser application, or a full
 * connection with an opening mode. It also covers URL extraction, inserting basic authentication
 * credentials, conditional downloads, OTP vault lookup and sending content to a URL.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System;
using System.Net;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IWebBrowserService : IService
    {
        string ExtractUrl(string url);

        Connection FindOTPPrivateVaultSearch(IWebConnection webConnection);

        /// <summary>
        /// urlEncode selects whether the credential values are encoded as they go into the URL.
        /// </summary>
        string InsertBasicAuthentication(string url, string userName, string domain, string password, bool urlEncode);

        ConnectionResult OpenBrowser(string url);

        ConnectionResult OpenBrowser(string url, WebBrowserApplication application);

        ConnectionResult OpenBrowser(Connection connection, WebConnection webConnection, string url, WebBrowserApplication webBrowserApplication, OpenConnectionMode openConnectionMode);
        ConnectionResult OpenBrowserDefault(string url);

        /// <summary>
        /// lastModifiedUtc is a UTC time, and the result is a ModifiedSinceResponse.
        /// </summary>
        ModifiedSinceResponse ReadBytesFromWebIfModifiedSince(string url, DateTime lastModifiedUtc);

        void ResolveCustomAutoFillSettings(Connection connection);

        /// <summary>
        /// The raw HttpWebResponse is returned to the caller.
        /// </summary>
        HttpWebResponse SaveFileStreamToWeb(string url, string content);
    }
}

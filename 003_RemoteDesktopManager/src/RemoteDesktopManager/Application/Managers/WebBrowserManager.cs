/*
 * Forwards web browser work to WebBrowserService: auto-login filling in a WebView, OTP entry
 * lookup in the private vault, opening a URL, conditional downloads and resolving custom auto-fill
 * settings. FillAutoLogin is the only member that adapts its arguments: it passes the view's
 * RunJavaScript method as a delegate instead of the WebView itself. The other members pass their
 * arguments through unchanged.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Kernel;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static class WebBrowserManager
    {
        /// <summary>
        /// webView.RunJavaScript is turned into a delegate before the service call, so webView must
        /// not be null; submitted is set by the service, and alreadySubmitted is passed in to tell
        /// it about an earlier submit.
        /// </summary>
        internal static void FillAutoLogin(Client.Controls.WebView webView, IWebConnection webConnection, Connection connection, bool alreadySubmitted, out bool submitted)
        {
            WebBrowserService.FillAutoLogin(webView.RunJavaScript, webConnection, connection, alreadySubmitted, out submitted);
        }

        internal static Connection FindOTPPrivateVaultSearch(IWebConnection webConnection)
        {
            return WebBrowserService.FindOTPPrivateVaultSearch(webConnection);
        }

        /// <summary>
        /// Returns a ConnectionResult rather than a bool.
        /// </summary>
        internal static ConnectionResult OpenBrowser(string url)
        {
            return WebBrowserService.OpenBrowser(url);
        }

        /// <summary>
        /// The date must be in UTC, as the parameter name says; the download result is returned as
        /// a ModifiedSinceResponse.
        /// </summary>
        internal static ModifiedSinceResponse ReadBytesFromWebIfModifiedSince(string url, DateTime lastModifiedUtc)
        {
            return WebBrowserService.ReadBytesFromWebIfModifiedSince(url, lastModifiedUtc);
        }

        /// <summary>
        /// Returns nothing and works on the connection passed in.
        /// </summary>
        internal static void ResolveCustomAutoFillSettings(Connection connection)
        {
            WebBrowserService.ResolveCustomAutoFillSettings(connection);
        }
    }
}

using System;
using System.Linq;
using System.Web;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Kernel
{
    /// <summary>
    /// The program's own links (rdm://action?...) in the pages it shows: the dashboard overview and the reports.
    /// </summary>
    public static class NavigationInternalService
    {
        #region Constants
        private const string SCHEME = "rdm";
        #endregion

        #region Methods
        public static bool IsInternal(Uri uri)
        {
            return uri != null && string.Equals(uri.Scheme, SCHEME, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Does what the link says: opens the address it carries in the web browser, or opens the entry it names.
        /// </summary>
        public static void Navigate(Uri uri)
        {
            if (!IsInternal(uri))
            {
                return;
            }

            var query = HttpUtility.ParseQueryString(uri.Query);
            Enum.TryParse(uri.Host, true, out ProtocolHandlerAction action);

            switch (action)
            {
                case ProtocolHandlerAction.OpenUrl:
                case ProtocolHandlerAction.Link:
                    string url = query["parameter"];

                    if (!string.IsNullOrEmpty(url))
                    {
                        WebBrowserService.OpenBrowser(url.Split(';')[0]);
                    }

                    break;
                default:
                    Connection connection = FindConnection(query["Session"] ?? query["parameter"]);

                    if (connection != null)
                    {
                        ConnectionService.OpenConnection(connection);
                    }

                    break;
            }
        }

        private static Connection FindConnection(string id)
        {
            return Guid.TryParse(id, out Guid connectionID) ? ConnectionService.Connections.FirstOrDefault(c => c.ID == connectionID) : null;
        }
        #endregion
    }
}

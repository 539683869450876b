using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Small jobs on business data that go outside the program.
    /// </summary>
    public static class BusinessHelper
    {
        #region Methods
        /// <summary>
        /// Shows the address on a map in the browser.
        /// </summary>
        public static void OpenMap(string address, string zipCode, string city)
        {
            string query = string.Join(", ", new[] { address, zipCode, city }
                .Where(part => !string.IsNullOrWhiteSpace(part))
                .Select(part => part.Replace("\r", " ").Replace("\n", " ").Trim()));

            if (string.IsNullOrEmpty(query))
            {
                return;
            }

            WebBrowserService.OpenBrowser("https://www.openstreetmap.org/search?query=" + Uri.EscapeDataString(query));
        }
        #endregion
    }
}

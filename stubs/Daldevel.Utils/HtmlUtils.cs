// Stand-in for HtmlUtils of the maker's Daldevel.Utils library, which can't be had here: the members that the code calls.
using System.Net;

namespace Daldevel.Utils
{
    public static class HtmlUtils
    {
        #region Methods
        public static string HtmlEncode(string value)
        {
            return WebUtility.HtmlEncode(value);
        }

        public static string UrlDecode(string value)
        {
            return WebUtility.UrlDecode(value);
        }
        #endregion
    }
}

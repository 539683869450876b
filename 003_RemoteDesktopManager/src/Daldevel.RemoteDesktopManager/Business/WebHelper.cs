using System.Collections.Specialized;
using System.Web;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class WebHelper
    {
        #region Methods
        public static NameValueCollection ParseQueryString(string query)
        {
            return HttpUtility.ParseQueryString(query ?? string.Empty);
        }
        #endregion
    }
}

// Stand-in for Daldevel.Utils: HttpUtility, the URL decoding of names that callers read from web replies.
namespace Daldevel.Utils
{
    public static class HttpUtility
    {
        public static string UrlDecode(string value)
        {
            return System.Net.WebUtility.UrlDecode(value);
        }
    }
}

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// File extensions of the file dialogs.
    /// </summary>
    public static class FilterConsts
    {
        public static readonly string[] JSON_FILTER = { "rdm", "json" };

        public static readonly string[] HTML_FILTER = { "html", "htm" };

        public static readonly string[] XML_CONNECTION_FILTER = { "xml" };

        public static readonly string[] LOG_FILTER = { "log", "txt" };

        public static readonly string[] PRIVATE_KEY_FILTER_PPK_ALL = { "ppk", "pem", "key", "*" };

        public static readonly string[] RDP_FILTER = { "rdp" };

        public static readonly string[] PASSWORD_FILTER = { "txt", "*" };
    }
}

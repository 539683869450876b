namespace Daldevel.RemoteDesktopManager
{
    public enum DataEntryConnectionType
    {
        Credential,
        UserNamePassword,
        WebBrowser,
        StandaloneWeb,
        WebAccessDetails,
        WebOtp,
        EMail,
        EmailAccessDetails,
        SecureNote,
        Software,
        User,
        Wifi,
        Bank,
        Alarm,
    }
}

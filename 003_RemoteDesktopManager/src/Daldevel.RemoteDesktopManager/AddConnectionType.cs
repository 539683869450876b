namespace Daldevel.RemoteDesktopManager
{
    public enum AddConnectionType
    {
        All,
        Automatic,
        Connection,
        Credential,
        CredentialEntry,
        Credentials,
        DataEntries,
        DataEntry,
        Document,
        Group,
        WebBrowser,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A kind of entries that ConnectionEngine.FindConnections gives.
    /// </summary>
    public enum ConnectionContent
    {
        AnyComputers,
        ApplicationTool,
        Connections,
        Contact,
        Credential,
        CredentialConnectionString,
        Credentials,
        CredentialsAndSubs,
        CredentialsDataEntries,
        DataEntry,
        Document,
        GlobalTemplates,
        Group,
        Host,
        Macro,
        MacroOrScriptOnly,
        MacroScriptTools,
        Phonebook,
        SessionTool,
        Sessions,
        Sync,
        Templates,
        VPN,
    }
}

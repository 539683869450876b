namespace Daldevel.RemoteDesktopManager
{
    public enum CredentialRepositoryDestination
    {
        Unspecified,
        Default,
        Session,
        VpnTab,
        DataEntryTab,
        GatewayTab,
        ToolsTab,
        RDGateway,
    }
}

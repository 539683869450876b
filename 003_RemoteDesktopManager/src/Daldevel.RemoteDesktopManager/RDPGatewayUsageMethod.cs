namespace Daldevel.RemoteDesktopManager
{
    public enum RDPGatewayUsageMethod
    {
        Default,
        CustomSettings
    }
}

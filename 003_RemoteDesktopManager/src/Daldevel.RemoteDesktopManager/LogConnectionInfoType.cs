namespace Daldevel.RemoteDesktopManager
{
    public enum LogConnectionInfoType
    {
        ConnectionOpened,
        ConnectionClosed,
        ConnectionInformation,
        VPNConnected,
        VPNDisconnected,
        MacroScriptToolExecution,
        CredentialsSentToPlugin,
    }
}

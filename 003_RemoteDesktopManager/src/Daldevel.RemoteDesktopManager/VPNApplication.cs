namespace Daldevel.RemoteDesktopManager
{
    public enum VPNApplication
    {
        External,
        AddOn,
        AppleVpn,
        CiscoAnyConnect,
        Custom,
        DaldevelGateway,
        ExistingGateway,
        ExistingSSH,
        ExistingSsh,
        ExistingSession,
        JumpHost,
        MicrosoftVpn,
        ProxyTunnel,
        ProxyTunnelExisting,
        RDMExistingSessionVPN,
        RDMVPNEntry,
        SSHTunnel,
        SSMVPN,
        SonicWallSslVpn,
        SshNative,
        VpnLink,
        WaykBastion,
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum TlsOption
    {
        None,
        SecureChannelOnly
    }
}

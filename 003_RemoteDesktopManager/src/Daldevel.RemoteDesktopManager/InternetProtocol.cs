namespace Daldevel.RemoteDesktopManager
{
    public enum InternetProtocol
    {
        Default,
        Tcp,
    }
}
